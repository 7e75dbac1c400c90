/*
 * Saves and reads package backups at a path, keeping changed packages apart from newly added ones.
 */
namespace Norlelia.Core.Packages.Backup
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageBackupRepository

	/// <summary>
	/// Keeps backups of packages.
	/// </summary>
	internal interface IPackageBackupRepository
	{
		void SaveBackup(IEnumerable<Package> changedPackages, IEnumerable<Package> newPackages, string backupPath);

		PackageBackupInfo GetBackup(string backupPath);
	}

	#endregion
}
