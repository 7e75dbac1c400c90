/*
 * Installs packages from a source location into a destination directory and remembers which
 * packages were installed. Install prepares the destination directory, gets a loader for the
 * source and destination pair, loads the packages, and queues them on the package manager. It then
 * saves through the manager and returns that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.Packages.Operations;
using Norlelia.IO;

namespace Norlelia.Core.Packages
{
	#region Class: PackageZipInstaller

	/// <summary>
	/// Provides the methods to install application packages as zip archives.
	/// </summary>
	internal class PackageZipInstaller : IPackageZipInstaller
	{
		#region Fields: Private

		private readonly IPackageLoaderCreator _packageLoaderCreator;
		private readonly ISystemPackageManager _packageManager;
		private readonly IDirectory _directory;

		#endregion

		/// <summary>
		/// Stays empty until Install runs. Afterwards it holds the UIds of the packages loaded by
		/// the most recent Install, and it is set before Save, so it is filled even when saving
		/// reports failure.
		/// </summary>
		public IEnumerable<Guid> InstalledPackageUIds { get; private set; } = new Guid[0];

		#region Constructors: Public

		public PackageZipInstaller(IPackageLoaderCreator packageLoaderCreator, ISystemPackageManager packageManager, IDirectory directory) {
			ValidateUtilities.CheckArgumentNull(packageLoaderCreator, "packageLoaderCreator");
			ValidateUtilities.CheckArgumentNull(packageManager, "packageManager");
			ValidateUtilities.CheckArgumentNull(directory, "directory");
			_packageLoaderCreator = packageLoaderCreator;
			_packageManager = packageManager;
			_directory = directory;
		}

		#endregion

		#region Methods: Public

		public bool Install(string sourcePath, string destinationPath, PackageInstallOptions installOptions) {
			// Runs before the loader is created, because the loader is built for this destination
			// path.
			_directory.CreateOrReplaceDirectory(destinationPath);
			Operations.IPackageLoader packageLoader = _packageLoaderCreator.CreatePackageLoader(sourcePath, destinationPath);
			IEnumerable<Package> packages = packageLoader.Load();
			_packageManager.Add(packages);
			// ToList copies the UIds into a list, so the property does not run the query over
			// packages again later.
			InstalledPackageUIds = packages.Select(package => package.UId).ToList();
			return _packageManager.Save(installOptions);
		}

		#endregion
	}

	#endregion
}
