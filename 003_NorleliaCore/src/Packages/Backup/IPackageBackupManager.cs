namespace Norlelia.Core.Packages.Backup
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageBackupManager

	/// <summary>
	/// Backs up the packages an install would change and restores them.
	/// </summary>
	internal interface IPackageBackupManager
	{
		void CreateBackup(string sourcePackagesPath, string tempFilesPath, string backupPath);

		bool RestoreFromBackup(string backupPath);
	}

	#endregion
}
