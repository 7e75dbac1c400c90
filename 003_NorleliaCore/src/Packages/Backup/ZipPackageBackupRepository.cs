/*
 * Keeps a package backup as a directory. The changed packages are written there by the zip saver,
 * and created packages are listed in DeleteList.txt as one "UId,Name" line each. GetBackup reads
 * the same layout back: it loads the saved packages through a package loader and parses the UIds
 * from the delete list into a PackageBackupInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.Packages.Operations;
using Norlelia.IO;

namespace Norlelia.Core.Packages.Backup
{
	internal class ZipPackageBackupRepository : IPackageBackupRepository
	{
		private const string DeleteListFileName = "DeleteList.txt";
		private readonly IPackageZipSaver _packageZipSaver;
		private readonly IFile _fileOperations;
		private readonly IDirectory _directory;
		private readonly IPackageLoaderCreator _packageLoaderCreator;

		public ZipPackageBackupRepository(IPackageZipSaver packageZipSaver, IFile fileOperations,
				IDirectory directory, IPackageLoaderCreator packageLoaderCreator) {
			ValidateUtilities.CheckArgumentNull(packageZipSaver, nameof(packageZipSaver));
			ValidateUtilities.CheckArgumentNull(fileOperations, nameof(fileOperations));
			ValidateUtilities.CheckArgumentNull(directory, nameof(directory));
			ValidateUtilities.CheckArgumentNull(packageLoaderCreator, nameof(packageLoaderCreator));
			_packageZipSaver = packageZipSaver;
			_fileOperations = fileOperations;
			_directory = directory;
			_packageLoaderCreator = packageLoaderCreator;
		}

		private void CreateBackupForNewPackages(IEnumerable<Package> newPackages, string backupPath) {
			// With no new packages no delete list is written, and ReadDeletedPackages then returns
			// an empty array for the missing file.
			if (!newPackages.Any()) {
				return;
			}
			string deleteListFilePath = GetDeleteListFilePath(backupPath);
			List<string> rows = newPackages
				.Select(package => $"{package.UId},{package.Name}")
				.ToList();
			_fileOperations.WriteAllLines(deleteListFilePath, rows);
		}

		private string GetDeleteListFilePath(string backupPath) {
			return Path.Combine(backupPath, DeleteListFileName);
		}

		private IEnumerable<Guid> ReadDeletedPackages(string deletedPackagesFilePath) {
			if (!_fileOperations.Exists(deletedPackagesFilePath)) {
				return new Guid[0];
			}
			IEnumerable<string> lines = _fileOperations.ReadAllLines(deletedPackagesFilePath);
			// Only the text before the first comma is used. The name after it is not read back,
			// and lines whose first field is not a valid GUID are skipped.
			IEnumerable<string> rows = lines.Select(line => line.Split(',').First());
			var packageUIds = new List<Guid>();
			foreach (string row in rows) {
				Guid packageUId;
				if (Guid.TryParse(row, out packageUId)) {
					packageUIds.Add(packageUId);
				}
			}
			return packageUIds;
		}

		private IEnumerable<Package> LoadChangedPackages(string backupPath) {
			// A fresh 32-digit GUID subfolder inside the backup directory serves as the loader's
			// temp path, so repeated reads do not share a folder. This method does not remove it.
			string tempPath = Path.Combine(backupPath, Guid.NewGuid().ToString("N"));
			IPackageLoader packageLoader = _packageLoaderCreator.CreatePackageLoader(backupPath, tempPath);
			return packageLoader.Load();
		}

		public void SaveBackup(IEnumerable<Package> changedPackages, IEnumerable<Package> newPackages,
				string backupPath) {
			ValidateUtilities.CheckArgumentNull(changedPackages, nameof(changedPackages));
			ValidateUtilities.CheckArgumentNull(newPackages, nameof(newPackages));
			ValidateUtilities.CheckArgumentNullOrEmpty(backupPath, nameof(backupPath));
			// The directory is prepared before the saver and the delete list write into it.
			_directory.CreateOrReplaceDirectory(backupPath);
			_packageZipSaver.Save(changedPackages, backupPath);
			CreateBackupForNewPackages(newPackages, backupPath);
		}

		public PackageBackupInfo GetBackup(string backupPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(backupPath, nameof(backupPath));
			string deleteListFilePath = GetDeleteListFilePath(backupPath);
			IEnumerable<Package> changedPackages = LoadChangedPackages(backupPath);
			// Both parts are read from the same backup path and returned together.
			IEnumerable<Guid> packageUIdsForRemoval = ReadDeletedPackages(deleteListFilePath);
			return new PackageBackupInfo(changedPackages, packageUIdsForRemoval);
		}
	}
}
