/*
 * Writes packages to a path through a storage from the injected factory, then turns any per-item
 * errors that the storage recorded into one AggregateException. Nothing is written when no package
 * has a content provider.
 */
namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	/// <summary>
	/// Represents IPackageZipSaver implementation.
	/// </summary>
	internal class PackageZipSaver : IPackageZipSaver
	{
		#region Fields: Private

		private readonly IPackageStorageFactory _packageStorageFactory;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of <see cref="PackageZipSaver"/>.
		/// </summary>
		/// <param name="packageStorageFactory">Package storage factory instance.</param>
		public PackageZipSaver(IPackageStorageFactory packageStorageFactory) {
			ValidateUtilities.CheckArgumentNull(packageStorageFactory, "packageStorageFactory");
			_packageStorageFactory = packageStorageFactory;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// All item errors are thrown together; two failed items give an AggregateException with
		/// two inner exceptions.
		/// </summary>
		private static void ThrowIfPackageStorageItemErrorsExist(PackageStorage packageStorage) {
			if (packageStorage.ItemErrors.IsNotEmpty()) {
				List<Exception> exceptions = packageStorage.ItemErrors.Select(error => error.Exception).ToList();
				throw new AggregateException(exceptions);
			}
		}

		#endregion

		#region Methods: Public

		/// <see cref="IPackageZipSaver.Save"/>
		public void Save(IEnumerable<Package> packages, string path) {
			ValidateUtilities.CheckArgumentNull(packages, "packages");
			ValidateUtilities.CheckArgumentNullOrEmpty(path, "path");
			if (packages.Any(package => package.PackageContentProvider != null)) {
				// The same path serves as both factory arguments.
				PackageStorage packageStorage = _packageStorageFactory.GetPackageStorage(path, path);
				packages.ForEach(package => packageStorage.Add(package, true));
				// Only the first non-null provider is used, even if other packages carry different
				// ones.
				var packageContentProvider = packages.First(package => package.PackageContentProvider != null).PackageContentProvider;
				packageStorage.Save(packageContentProvider);
				// Checked after Save, so errors the storage records rather than throws still make
				// this call fail.
				ThrowIfPackageStorageItemErrorsExist(packageStorage);
			}
		}

		#endregion
	}
}
