/*
 * Adapts DirectoryInfo to IDirectoryInfo: properties read and write straight through to the
 * wrapped object, and listing methods wrap each returned DirectoryInfo or FileInfo, so callers see
 * only the interfaces.
 */
namespace Norlelia.IO
{
	using System;
	using System.IO;

	#region Class: DirectoryInfoWrapper

	/// <summary>
	/// <see cref="IDirectoryInfo"/> over a <see cref="DirectoryInfo"/>.
	/// </summary>
	public class DirectoryInfoWrapper : IDirectoryInfo
	{

		#region Fields: Private

		private readonly DirectoryInfo _directoryInfo;

		#endregion

		#region Constructors: Public

		public DirectoryInfoWrapper(DirectoryInfo directoryInfo) {
			_directoryInfo = directoryInfo;
		}

		#endregion

		#region Properties: Public

		public bool Exists => _directoryInfo.Exists;

		public FileAttributes Attributes {
			get { return _directoryInfo.Attributes; }
			set { _directoryInfo.Attributes = value; }
		}

		#endregion

		#region Methods: Public

		public IDirectoryInfo[] GetDirectories() {
			// Each call builds new wrappers, one per subdirectory, in the order DirectoryInfo
			// returns them.
			return Array.ConvertAll(_directoryInfo.GetDirectories(), item => (IDirectoryInfo)new DirectoryInfoWrapper(item));
		}

		public IFileInfo[] GetFiles() {
			return Array.ConvertAll(_directoryInfo.GetFiles(), item => (IFileInfo)new FileInfoWrapper(item));
		}

		#endregion

	}

	#endregion

}
