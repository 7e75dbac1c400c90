/*
 * Creates and restores package backups before a package install. CreateBackup first loads the
 * incoming packages into a temp folder and composes them with the installed ones. SaveBackup then
 * stores the installed versions of every package the composition marks Modified, plus the list of
 * packages it marks Created. RestoreFromBackup reverses this: it adds the stored packages back,
 * removes the created ones, and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.Packages.Composer;
using Norlelia.Core.Packages.Operations;
using Norlelia.IO;

namespace Norlelia.Core.Packages.Backup
{
	internal class ZipPackageBackupManager : IPackageBackupManager
	{
		private readonly ISystemPackageLoader _systemPackageLoader;
		private readonly IPackageComposer _packageComposer;
		private readonly IPackageBackupRepository _packageBackupRepository;
		private readonly IPackageLoaderCreator _packageLoaderCreator;
		private readonly IDirectory _directory;
		private readonly ISystemPackageManager _systemPackageManager;

		public ZipPackageBackupManager(ISystemPackageLoader systemPackageLoader, IPackageComposer packageComposer,
				IPackageBackupRepository packageBackupRepository, IPackageLoaderCreator packageLoaderCreator,
				IDirectory directory, ISystemPackageManager systemPackageManager) {
			ValidateUtilities.CheckArgumentNull(systemPackageLoader, nameof(systemPackageLoader));
			ValidateUtilities.CheckArgumentNull(packageComposer, nameof(packageComposer));
			ValidateUtilities.CheckArgumentNull(packageBackupRepository, nameof(packageBackupRepository));
			ValidateUtilities.CheckArgumentNull(packageLoaderCreator, nameof(packageLoaderCreator));
			ValidateUtilities.CheckArgumentNull(directory, nameof(directory));
			ValidateUtilities.CheckArgumentNull(systemPackageManager, nameof(systemPackageManager));
			_systemPackageLoader = systemPackageLoader;
			_packageComposer = packageComposer;
			_packageBackupRepository = packageBackupRepository;
			_packageLoaderCreator = packageLoaderCreator;
			_directory = directory;
			_systemPackageManager = systemPackageManager;
		}

		private IList<Package> ComposePackages(string sourcePackagesPath, string tempFilesPath) {
			// The temp folder is prepared before the loader writes unpacked package files into it.
			_directory.CreateOrReplaceDirectory(tempFilesPath);
			IPackageLoader changedPackageLoader = _packageLoaderCreator.CreatePackageLoader(sourcePackagesPath,
				tempFilesPath);
			IEnumerable<Package> changedPackages = changedPackageLoader.Load();
			IEnumerable<Package> existingPackages = _systemPackageLoader.Load();
			IEnumerable<Package> composedPackages = _packageComposer.Compose(existingPackages, changedPackages);
			// This materializes the result once so that SaveBackup can enumerate it several times
			// without composing again.
			return composedPackages as IList<Package> ?? composedPackages.ToList();
		}

		private void SaveBackup(IList<Package> composedPackages, string backupPath) {
			IList<Package> changedPackages = composedPackages
				.Where(package => package.State == PackageStorageObjectState.Modified)
				.ToList();
			// The check throws before anything is written, so a source-control package in the
			// change set leaves no partial backup.
			if (changedPackages.Any(package => package.InstallType == SysPackageInstallType.SourceControl)) {
				throw new ApplicationException(new LocalizableString("Norlelia.Core",
					"InstallZipPackage.Message.RepositoryToSvnPackageInstallError"));
			}
			var changedPackageUIds = changedPackages
				.Select(changedPackage => changedPackage.UId)
				.ToList();
			// Installed packages are loaded again and filtered to the modified UIds, so the backup
			// holds their state before the install. Example: if packages A and B are Modified,
			// only the installed A and B are saved.
			IEnumerable<Package> existingChangedPackages = _systemPackageLoader.Load()
				.Where(package => changedPackageUIds.Contains(package.UId));
			// Compose gets an empty change list here, so its only input is the installed versions.
			IEnumerable<Package> changedPackagesForBackup = _packageComposer.Compose(existingChangedPackages,
				new List<Package>());
			// Created packages exist only in the new set. The repository records them so that a
			// restore can delete them.
			IEnumerable<Package> newPackages = composedPackages
				.Where(package => package.State == PackageStorageObjectState.Created);
			_packageBackupRepository.SaveBackup(changedPackagesForBackup, newPackages, backupPath);
		}

		public void CreateBackup(string sourcePackagesPath, string tempFilesPath, string backupPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(sourcePackagesPath, nameof(sourcePackagesPath));
			ValidateUtilities.CheckArgumentNullOrEmpty(tempFilesPath, nameof(tempFilesPath));
			ValidateUtilities.CheckArgumentNullOrEmpty(backupPath, nameof(backupPath));
			IList<Package> composedPackages = ComposePackages(sourcePackagesPath, tempFilesPath);
			SaveBackup(composedPackages, backupPath);
		}

		public bool RestoreFromBackup(string backupPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(backupPath, nameof(backupPath));
			PackageBackupInfo backup = _packageBackupRepository.GetBackup(backupPath);
			// Stored packages are added before the created ones are removed, and one Save applies
			// both. Its result is the method's return value.
			_systemPackageManager.Add(backup.ChangedPackages);
			_systemPackageManager.Remove(backup.PackageUIdsForRemoval);
			return _systemPackageManager.Save(PackageInstallOptions.Default);
		}
	}
}
