namespace Norlelia.Core.Applications.Installation
{
	using Norlelia.Core.Applications.Abstractions.Installation;
	using Norlelia.Core.Packages;

	#region Class: AppInstallParameters

	/// <summary>
	/// What an application installation takes: the folders, the options and the application.
	/// </summary>
	public class AppInstallParameters
	{
		/// <summary>
		/// Folder of the unzipped packages.
		/// </summary>
		public string SourcePath { get; set; }

		/// <summary>
		/// Folder of the temporary repository.
		/// </summary>
		public string DestinationPath { get; set; }

		/// <summary>
		/// Path of the package archive the packages come from.
		/// </summary>
		public string OriginalSourcePath { get; set; }

		/// <summary>
		/// Package install options.
		/// </summary>
		public PackageInstallOptions InstallOptions { get; set; }

		/// <summary>
		/// The application being installed.
		/// </summary>
		public IInstalledAppInfo InstalledAppInfo { get; set; }
	}

	#endregion
}
