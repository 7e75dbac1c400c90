namespace Norlelia.Core.Applications.Abstractions.Installation.Backup
{
	using Norlelia.Core.Packages;

	#region Class: CreateBackupOptions

	/// <summary>
	/// Folders and options of a configuration backup.
	/// </summary>
	public class CreateBackupOptions
	{
		/// <summary>
		/// Folder of the unzipped packages that will be installed.
		/// </summary>
		public string PackageUnzipPath { get; set; }

		/// <summary>
		/// Temporary repository folder.
		/// </summary>
		public string TempRepositoryPath { get; set; }

		/// <summary>
		/// Folder of the backup.
		/// </summary>
		public string PackageBackupPath { get; set; }

		/// <summary>
		/// Options of the installation the backup precedes.
		/// </summary>
		public PackageInstallOptions PackageInstallOptions { get; set; }
	}

	#endregion
}
