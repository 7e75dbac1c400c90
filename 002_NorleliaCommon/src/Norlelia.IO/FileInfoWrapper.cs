/*
 * Adapts FileInfo to IFileInfo; its one property reads and writes the attributes of the wrapped
 * FileInfo.
 */
namespace Norlelia.IO
{
	using System.IO;

	#region Class: FileInfoWrapper

	/// <summary>
	/// <see cref="IFileInfo"/> over a <see cref="FileInfo"/>.
	/// </summary>
	public class FileInfoWrapper : IFileInfo
	{

		#region Fields: Private

		private readonly FileInfo _fileInfo;

		#endregion

		#region Constructors: Public

		public FileInfoWrapper(FileInfo fileInfo) {
			_fileInfo = fileInfo;
		}

		#endregion

		#region Properties: Public

		public FileAttributes Attributes {
			get { return _fileInfo.Attributes; }
			// Setting writes the attributes to the file on disk through FileInfo.
			set { _fileInfo.Attributes = value; }
		}

		#endregion

	}

	#endregion

}
