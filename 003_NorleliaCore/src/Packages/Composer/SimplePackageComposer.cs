/*
 * Merges one package set into another in memory. Each input sequence is wrapped in an in-memory
 * storage, and a storage composer built around a checksum-based descriptor comparer composes
 * source into target. The target storage's packages are then returned. The nested storage only
 * holds the packages added to it; its load, content-provider and save members throw
 * NotSupportedException, so any call to them during composition fails.
 */
namespace Norlelia.Core.Packages.Composer
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Represents simple package composer.
	/// </summary>
	internal class SimplePackageComposer : IPackageComposer
	{
		#region Methods: Private

		/// <summary>
		/// Each call returns a new comparer, so every composer built by CreatePackageComposer gets
		/// its own instance.
		/// </summary>
		private IDescriptorComparer CreateComparer() {
			return new DescriptorChecksumComparer();
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Adds each package with the second argument set to true; an empty sequence yields an
		/// empty storage. It is virtual, so subclasses can supply another storage type.
		/// </summary>
		protected virtual PackageStorage CreatePackageStorage(IEnumerable<Package> packages) {
			var storage = new IntermediatePackageStorage();
			foreach (Package package in packages) {
				storage.Add(package, true);
			}
			return storage;
		}

		protected virtual IPackageStorageComposer CreatePackageComposer() {
			var comparer = CreateComparer();
			return new PackageStorageComposer(comparer);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Composes packages from sourcePackages to targetPackages.
		/// </summary>
		/// <param name="source">Packages.</param>
		/// <param name="target">Packages.</param>
		/// <returns>Composed packages</returns>
		public IEnumerable<Package> Compose(IEnumerable<Package> source, IEnumerable<Package> target) {
			PackageStorage sourceStorage = CreatePackageStorage(source);
			PackageStorage targetStorage = CreatePackageStorage(target);
			IPackageStorageComposer composer = CreatePackageComposer();
			// The target storage is changed in place, which is why its Packages collection is the
			// result; the source storage is only read from.
			composer.Compose(sourceStorage, targetStorage, false);
			return targetStorage.Packages;
		}

		#endregion

		#region Nested: IntermediatePackageStorage

		/// <summary>
		/// Serves purely as an in-memory container for Compose; nothing is loaded from or saved to
		/// any medium.
		/// </summary>
		private class IntermediatePackageStorage : PackageStorage
		{
			protected override void LoadInternal() {
				throw new NotSupportedException();
			}

			public override IPackageContentProvider GetPackageContentProvider() {
				throw new NotSupportedException();
			}

			public override bool Save(IPackageContentProvider packageContentProvider) {
				throw new NotSupportedException();
			}
		}

		#endregion
	}
}
