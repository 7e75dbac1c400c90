namespace Norlelia.Core.Applications.Packages
{
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.Applications.Abstractions.Packages;

	#region Class: PackageInstallationDirectoryProvider

	/// <summary>
	/// Keeps the folders of a package installation under one root folder: "Downloads" for the uploaded archives,
	/// "Unzipped" for their content, "TempRepository" for the repository the packages are installed through and
	/// "Logs" for the installation logs.
	/// </summary>
	public class PackageInstallationDirectoryProvider : IPackageInstallationDirectoryProvider
	{
		#region Fields: Private

		private readonly string _rootDirectory;

		#endregion

		#region Constructors: Public

		public PackageInstallationDirectoryProvider(string rootDirectory) {
			ValidateUtilities.CheckArgumentNullOrEmpty(rootDirectory, nameof(rootDirectory));
			_rootDirectory = rootDirectory;
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public string GetSourceDirectory() {
			return Path.Combine(_rootDirectory, "Unzipped");
		}

		/// <inheritdoc />
		public string GetDestinationDirectory() {
			return Path.Combine(_rootDirectory, "TempRepository");
		}

		/// <inheritdoc />
		public string GetPackageDownloadPath() {
			return Path.Combine(_rootDirectory, "Downloads");
		}

		/// <inheritdoc />
		public string GetLogFilePath(string logFileName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(logFileName, nameof(logFileName));
			return Path.Combine(_rootDirectory, "Logs", logFileName);
		}

		#endregion
	}

	#endregion
}
