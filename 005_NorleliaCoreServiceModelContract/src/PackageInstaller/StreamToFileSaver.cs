/*
 * Writes uploaded streams to files. Save creates the target folder and replaces any existing file,
 * while Append adds to the end of a file, creating the file if it is missing but not its folder.
 * Both copy from the stream's current position and leave the source stream open.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using System.IO;
	using Norlelia.Common;

	internal class StreamToFileSaver: IStreamToFileSaver
	{

		public void Save(Stream stream, string filePath) {
			ValidateUtilities.CheckArgumentNull(stream, "stream");
			ValidateUtilities.CheckArgumentNullOrEmpty(filePath, "filePath");
			FileUtilities.CreateDirectoryByFilePath(filePath);
			using (FileStream fs = File.Create(filePath)) {
				stream.CopyTo(fs);
			}
		}

		public void Append(Stream stream, string filePath) {
			ValidateUtilities.CheckArgumentNull(stream, "stream");
			ValidateUtilities.CheckArgumentNullOrEmpty(filePath, "filePath");
			using (FileStream fs = File.Open(filePath, FileMode.Append)) {
				stream.CopyTo(fs);
			}
		}

	}

}
