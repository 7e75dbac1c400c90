namespace Norlelia.Common.IO
{
	using System.IO;
	using Norlelia.IO;

	#region Class: IOFactory

	/// <summary>
	/// Hands out the wrappers that work with the real file system.
	/// </summary>
	public class IOFactory : IIOFactory
	{

		#region Properties: Public

		/// <summary>
		/// The factory shared by the process.
		/// </summary>
		public static IOFactory Instance { get; } = new IOFactory();

		#endregion

		#region Methods: Public

		public IDirectory GetDirectoryWrapper() {
			return new DirectoryWrapper();
		}

		public IFile GetFileWrapper() {
			return new FileWrapper();
		}

		public IDirectoryInfo GetDirectoryInfoWrapper(string path) {
			return new DirectoryInfoWrapper(new DirectoryInfo(path));
		}

		public IFileInfo GetFileInfoWrapper(string path) {
			return new FileInfoWrapper(new FileInfo(path));
		}

		public IFileStream GetFileStreamWrapper() {
			return new FileStreamWrapper();
		}

		#endregion

	}

	#endregion

}
