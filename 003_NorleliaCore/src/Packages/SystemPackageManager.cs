/*
 * Collects packages to add and package UIds to remove, then applies both in one Save. Added
 * packages go into a set that treats two packages with the same UId as one; a removal takes any
 * matching package out of that set and records its UId. Save loads the installed packages and
 * composes the pending ones against them. It marks composed packages that are Changed and not
 * removed as Installed, passes the result to the saver, and clears all pending state. Calls to Add
 * and Remove must come before Save, and after Save the manager starts empty again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.Packages.Composer;
using Norlelia.Core.Packages.Operations;
using IPackageLoader = Norlelia.Core.Packages.Operations.IPackageLoader;
using log4net;

namespace Norlelia.Core.Packages
{
	#region Class: SystemPackageManager

	/// <summary>
	/// Provides the methods to load, add, update and remove packages.
	/// </summary>
	internal class SystemPackageManager : ISystemPackageManager
	{
		#region Constants: Private

		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Deduplicated by UId. Adding a package whose UId is already present keeps the first
		/// instance, because HashSet.Add does not replace an existing entry.
		/// </summary>
		private readonly HashSet<Package> _sourcePackages = new HashSet<Package>(new PackageEqualityComparer());
		/// <summary>
		/// A plain list, so removing the same UId twice stores it twice.
		/// </summary>
		private readonly List<Guid> _removedPackageUIds = new List<Guid>();
		private readonly ILog _log = LogManager.GetLogger("InstallZipPackage");
		private readonly ISystemPackageLoader _packageLoader;
		private readonly ISystemPackageSaver _packageSaver;
		private readonly IPackageComposer _composer;
		#endregion

		#region Constructors: Public

		public SystemPackageManager(ISystemPackageLoader packageLoader, ISystemPackageSaver packageSaver, IPackageComposer composer) {
			ValidateUtilities.CheckArgumentNull(packageLoader, "packageLoader");
			ValidateUtilities.CheckArgumentNull(packageSaver, "packageSaver");
			ValidateUtilities.CheckArgumentNull(composer, "composer");
			_packageLoader = packageLoader;
			_packageSaver = packageSaver;
			_composer = composer;
		}

		#endregion

		#region Methods: Private

		private void LogInfo(string messagekey, params object[] args) {
			if (_log.IsInfoEnabled) {
				var messageTemplate = (string)new LocalizableString(ResourceManagerName, messagekey);
				_log.InfoFormat(messageTemplate, args);
			}
		}

		#endregion

		#region Classes: Private

		/// <summary>
		/// Two packages count as equal when their UIds match; all other package data is ignored.
		/// </summary>
		private class PackageEqualityComparer : IEqualityComparer<Package>
		{
			public bool Equals(Package x, Package y) {
				return x.UId.Equals(y.UId);
			}

			public int GetHashCode(Package obj) {
				return obj.UId.GetHashCode();
			}
		}

		#endregion

		#region Methods: Public

		public void Add(Package package) {
			ValidateUtilities.CheckArgumentNull(package, "package");
			_sourcePackages.Add(package);
		}

		public void Add(IEnumerable<Package> packages) {
			ValidateUtilities.CheckArgumentNull(packages, "packages");
			// UnionWith also keeps existing entries, so a pending package with the same UId is not
			// replaced by the new one.
			_sourcePackages.UnionWith(packages);
		}

		public void Remove(Guid packageUId) {
			ValidateUtilities.CheckArgumentEmpty(packageUId, "packageUId");
			// Drops any pending add for this UId and records the UId even if it was never added,
			// so Save can still remove a package that is only installed.
			_sourcePackages.RemoveWhere(package => package.UId == packageUId);
			_removedPackageUIds.Add(packageUId);
		}

		public void Remove(IEnumerable<Guid> packageUIds) {
			ValidateUtilities.CheckArgumentNull(packageUIds, "packageUIds");
			// Each UId goes through the single-item Remove, so an empty Guid in the list throws
			// partway through and leaves the earlier UIds already removed.
			packageUIds.ForEach(Remove);
		}

		public bool Save(PackageInstallOptions installOptions) {
			var sourcePackageUIds = _sourcePackages.Select(package => package.UId);
			// Used only to detect whether any work is pending. For example, 2 added packages plus
			// 1 removed UId that differs from both give 3 entries.
			var changedPackageUIds = sourcePackageUIds.Union(_removedPackageUIds).ToList();
			// With nothing queued, Save returns true without loading, composing or saving
			// anything.
			if (changedPackageUIds.Count == 0) {
				return true;
			}
			IEnumerable<Package> installedPackages = ((IPackageLoader)_packageLoader).Load();
			LogInfo("InstallZipPackage.Message.ComposingPackages");
			IEnumerable<Package> composedPackages = _composer.Compose(_sourcePackages, installedPackages);
			// Changed packages are switched to Installed before saving, except those whose UId was
			// queued for removal.
			composedPackages.Where(package => package.State == PackageStorageObjectState.Changed &&
				 !_removedPackageUIds.Contains(package.UId)).ForEach(package =>
			{
				package.State = PackageStorageObjectState.Installed;
			});
			PackageSavingResult savingResult = _packageSaver.Save(composedPackages, installOptions);
			// Pending state is cleared once the saver returns, whatever its result, so a later
			// Save does not retry these changes.
			_sourcePackages.Clear();
			_removedPackageUIds.Clear();
			// Only PackageSavingResult.Error counts as failure; every other result returns true.
			return savingResult != PackageSavingResult.Error;
		}

		#endregion
	}

	#endregion
}
