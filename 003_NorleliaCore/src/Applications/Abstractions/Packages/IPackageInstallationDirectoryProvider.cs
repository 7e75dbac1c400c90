namespace Norlelia.Core.Applications.Abstractions.Packages
{
	#region Interface: IPackageInstallationDirectoryProvider

	/// <summary>
	/// Folders that a package installation works in.
	/// </summary>
	public interface IPackageInstallationDirectoryProvider
	{
		/// <summary>
		/// Folder the package archive is unzipped to.
		/// </summary>
		string GetSourceDirectory();

		/// <summary>
		/// Folder of the temporary repository the packages are installed through.
		/// </summary>
		string GetDestinationDirectory();

		/// <summary>
		/// Folder the uploaded or downloaded package archives are kept in.
		/// </summary>
		string GetPackageDownloadPath();

		/// <summary>
		/// Full path of the installation log file <paramref name="logFileName"/>.
		/// </summary>
		string GetLogFilePath(string logFileName);
	}

	#endregion
}
