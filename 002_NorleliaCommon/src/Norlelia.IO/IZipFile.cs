namespace Norlelia.IO
{
	#region Interface: IZipFile

	/// <summary>
	/// Zip archives on disk.
	/// </summary>
	public interface IZipFile
	{
		/// <summary>
		/// Packs the folder <paramref name="sourceDirectoryName"/> into the new archive
		/// <paramref name="destinationArchiveFileName"/>.
		/// </summary>
		void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName);
	}

	#endregion
}
