/*
 * Exports the installed packages chosen by a predicate as zip archives into a directory. Export
 * loads every package through the system package loader, keeps only those the filter accepts,
 * composes them against an empty set of installed packages, and hands the composed packages to the
 * zip saver together with the target directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.Packages.Composer;
using Norlelia.Core.Packages.Operations;
using IPackageLoader = Norlelia.Core.Packages.Operations.IPackageLoader;

namespace Norlelia.Core.Packages
{
	#region Class: PackageZipExporter

	/// <summary>
	/// Provides the methods to export application packages as zip archives.
	/// </summary>
	internal class PackageZipExporter : IPackageZipExporter
	{
		#region Fields: Private

		private readonly ISystemPackageLoader _packageLoader;
		private readonly IPackageZipSaver _packageZipSaver;
		private readonly IPackageComposer _packageComposer;

		#endregion

		#region Constructors: Public

		public PackageZipExporter(ISystemPackageLoader packageLoader, IPackageZipSaver packageZipSaver,
				IPackageComposer packageComposer) {
			ValidateUtilities.CheckArgumentNull(packageLoader, "packageLoader");
			ValidateUtilities.CheckArgumentNull(packageZipSaver, "packageZipSaver");
			ValidateUtilities.CheckArgumentNull(packageComposer, "packageComposer");
			_packageLoader = packageLoader;
			_packageZipSaver = packageZipSaver;
			_packageComposer = packageComposer;
		}

		#endregion

		#region Methods: Public

		public void Export(string directoryPath, Func<ISystemPackage, bool> packageFilter) {
			ValidateUtilities.CheckArgumentNullOrEmpty(directoryPath, "directoryPath");
			ValidateUtilities.CheckArgumentNull(packageFilter, "packageFilter");
			// The loader is called through its IPackageLoader interface, whose Load returns
			// Package objects; the filter receives each of them as an ISystemPackage.
			IEnumerable<Package> packages = ((IPackageLoader)_packageLoader).Load()
				.Where(package => packageFilter(package))
				.ToList();
			// An empty array is passed as the second set, so composition works only on the
			// selected packages and has nothing to compare them against.
			IEnumerable<Package> composedPackages = _packageComposer.Compose(packages, new Package[0]);
			_packageZipSaver.Save(composedPackages, directoryPath);
		}

		#endregion
	}

	#endregion
}
