namespace Norlelia.Core.Packages
{

	/// <summary>
	/// Outcome of a synchronization of the workspace with the package storage: the changes made and
	/// the items that failed.
	/// </summary>
	internal class SynchronizationResult
	{

		#region Constructors: Public

		public SynchronizationResult() : this(new PackageStorageChangeCollection()) {
		}

		public SynchronizationResult(PackageStorageChangeCollection changes)
			: this(changes, new PackageStorageItemErrors()) {
		}

		public SynchronizationResult(PackageStorageChangeCollection changes, PackageStorageItemErrors errors) {
			Changes = changes;
			Errors = errors;
		}

		#endregion

		#region Properties: Public

		public PackageStorageChangeCollection Changes { get; }

		public PackageStorageItemErrors Errors { get; }

		#endregion

	}
}
