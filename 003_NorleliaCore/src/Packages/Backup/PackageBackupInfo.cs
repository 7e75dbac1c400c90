/*
 * Carries what GetBackup read from a backup: the packages to put back and the UIds of packages to
 * delete. Both properties are read-only outside the class.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Core.Packages.Backup
{
	internal class PackageBackupInfo
	{
		public PackageBackupInfo(IEnumerable<Package> changedPackages, IEnumerable<Guid> packageUIdsForRemoval) {
			ChangedPackages = changedPackages;
			PackageUIdsForRemoval = packageUIdsForRemoval;
		}

		public IEnumerable<Package> ChangedPackages { get; private set; }

		public IEnumerable<Guid> PackageUIdsForRemoval { get; private set; }
	}
}
