namespace Norlelia.IO
{
	using System.IO.Compression;

	#region Class: ZipFileWrapper

	/// <summary>
	/// <see cref="IZipFile"/> over <see cref="ZipFile"/>.
	/// </summary>
	public class ZipFileWrapper : IZipFile
	{
		/// <inheritdoc />
		public void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName) {
			ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName);
		}
	}

	#endregion
}
