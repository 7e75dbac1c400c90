/*
 * Loads the packages found in a package storage directory and attaches one shared content provider
 * to them. Load asks the storage factory for a storage bound to the directory path and repository
 * URI, loads it, and throws an AggregateException if any item reported an error. It then gives
 * every package the storage's content provider and logs each package name. The filtered overload
 * runs the full Load first and filters afterwards, so every package in the storage is still read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using log4net;

namespace Norlelia.Core.Packages.Operations
{
	#region Class: PackageZipOperations

	/// <summary>
	/// Provides the operations to upload packages from the packages storage.
	/// </summary>
	internal class PackageZipOperations : IPackageLoader {
		#region Constants: Private

		/// <summary>
		/// Resource set used to look up the localized templates for the log messages.
		/// </summary>
		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Uses the same logger name as SystemPackageManager, so loading and saving messages go to
		/// one log.
		/// </summary>
		private readonly ILog _log = LogManager.GetLogger("InstallZipPackage");
		private readonly IPackageStorageFactory _packageStorageFactory;
		private readonly string _storageDirectoryPath;
		private readonly string _repositoryUri;
		#endregion

		#region Constructors: Public

		/// <summary>
		/// All three arguments are checked here, so a null or empty value fails at construction
		/// rather than later inside Load.
		/// </summary>
		public PackageZipOperations(IPackageStorageFactory packageStorageFactory, string storageDirectoryPath,
				string repositoryUri) {
			ValidateUtilities.CheckArgumentNull(packageStorageFactory, "packageStorageFactory");
			ValidateUtilities.CheckArgumentNullOrEmpty(storageDirectoryPath, "storageDirectoryPath");
			ValidateUtilities.CheckArgumentNullOrEmpty(repositoryUri, "repositoryUri");
			_packageStorageFactory = packageStorageFactory;
			_storageDirectoryPath = storageDirectoryPath;
			_repositoryUri = repositoryUri;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Gathers the exception of every item error into one AggregateException, so the caller
		/// sees all failing items and not just the first one.
		/// </summary>
		private static void ThrowIfPackageStorageItemErrorsExist(PackageStorage packageStorage) {
			if (CollectionUtilities.IsNotEmpty(packageStorage.ItemErrors)) {
				var exceptions = packageStorage.ItemErrors.Select(error => error.Exception).ToList();
				throw new AggregateException(exceptions);
			}
		}

		/// <summary>
		/// The resource lookup for the template is skipped when info logging is off, because the
		/// message would be dropped anyway.
		/// </summary>
		private void LogInfo(string messagekey, params object[] args) {
			if (_log.IsInfoEnabled) {
				var messageTemplate = (string)new LocalizableString(ResourceManagerName, messagekey);
				_log.InfoFormat(messageTemplate, args);
			}
		}

		#endregion

		#region Methods: Public

		public IEnumerable<Package> Load() {
			PackageStorage packageStorage = _packageStorageFactory.GetPackageStorage(_storageDirectoryPath, _repositoryUri);
			LogInfo("InstallZipPackage.Message.LoadingZipPackages");
			packageStorage.Load();
			// Runs before any package gets a content provider or is returned, so a storage with
			// item errors never yields a partial package list.
			ThrowIfPackageStorageItemErrorsExist(packageStorage);
			// One provider is fetched per Load call and shared by all packages of that storage.
			IPackageContentProvider packageContentProvider = packageStorage.GetPackageContentProvider();
			packageStorage.Packages.ForEach(package =>
			{
				package.PackageContentProvider = packageContentProvider;
				LogInfo("InstallZipPackage.Message.LoadedPackage", package.Name);
			});
			return packageStorage.Packages;
		}

		public IEnumerable<Package> Load(Func<Package, bool> packageFilter) {
			ValidateUtilities.CheckArgumentNull(packageFilter, "packageFilter");
			IEnumerable<Package> allPackages = Load();
			// ToArray runs the filter once per package here, rather than again each time the
			// caller enumerates the result.
			return allPackages.Where(packageFilter).ToArray();
		}

		#endregion
	}

	#endregion
}
