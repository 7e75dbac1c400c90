namespace Norlelia.Common.IO
{
	using System.IO;
	using Norlelia.IO;

	#region Class: FileStreamWrapper

	/// <summary>
	/// <see cref="IFileStream"/> that opens <see cref="FileStream"/>s.
	/// </summary>
	public class FileStreamWrapper : IFileStream
	{

		#region Methods: Public

		public Stream Open(string path, FileMode mode, FileAccess access) {
			return new FileStream(path, mode, access);
		}

		#endregion

	}

	#endregion

}
