namespace Norlelia.Core.Applications.Abstractions.Installation.Backup
{
	using Norlelia.Core.Packages;

	#region Interface: IPackageBackupManager

	/// <summary>
	/// Backs up the packages that an installation replaces and restores them.
	/// </summary>
	public interface IPackageBackupManager
	{
		/// <summary>
		/// Backs up the packages of the configuration that the unzipped packages replace.
		/// </summary>
		void CreateBackup(CreateBackupOptions options);

		/// <summary>
		/// Backs up the packages that the unzipped packages of the application <paramref name="appCode"/> replace.
		/// </summary>
		void CreateBackup(string packageUnzipPath, string tempRepositoryPath, string packageBackupPath, string appCode);

		/// <summary>
		/// Restores the backup of the application <paramref name="appCode"/>.
		/// </summary>
		bool RestoreFromBackup(string packageBackupPath, string appCode);

		/// <summary>
		/// Restores the last backup with the given install options.
		/// </summary>
		bool RestoreFromBackup(string packageBackupPath, PackageInstallOptions installOptions);
	}

	#endregion
}
