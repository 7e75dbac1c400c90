namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Core;

	/// <summary>
	/// Keeps package state in the source-control storage and in the database in step;
	/// implementations write changes into the supplied collection rather than returning them.
	/// </summary>
	interface ISourceControlDBSynchronizer
	{
		/// <summary>
		/// COMPOSE data from designed svn storage and installed db storage;
		/// <para> Generate pending changes. </para>
		/// </summary>
		/// <param name="svnStorage">
		/// The storage of packages designed on web service instance.
		/// </param>
		/// <param name="dbStorage">
		/// The storage of packages installed in application.
		/// </param>
		/// <param name="changes">
		/// The transport object to collect changes data.
		/// </param>
		void ComposeSourceControlPackages(PackageSvnStorage svnStorage, PackageDBStorage dbStorage,
			PackageStorageChangeCollection changes);

		/// <summary>
		/// UPDATE repository revision number in database.
		/// </summary>
		/// <param name="packageId">Package identifier in database.</param>
		/// <param name="revisionNumber">Repository revision number for package.</param>
		void UpdatePackageRepositoryRevisionNumber(Guid packageId, int revisionNumber);

		/// <summary>
		/// CLEAR package IsChanged status in database.
		/// </summary>
		/// <param name="packageId">Package identifier in database.</param>
		void ClearIsChangedStatus(Guid packageId);

		/// <summary>
		/// CLEAR package IsLocked status in database.
		/// </summary>
		/// <param name="packageId">Package identifier in database.</param>
		void ClearIsLockedStatus(Guid packageId);

		/// <summary>
		/// UPDATE schemas checksum in database if running on local environment.
		/// </summary>
		/// <param name="userConnection">Instance of user connection.</param>
		/// <param name="packageStorageChanges">Transport object to collect changes data.</param>
		/// <param name="storage">Package storage.</param>
		void UpdateSchemasChecksum(UserConnection userConnection, PackageStorageChangeCollection packageStorageChanges,
			PackageStorage storage);

		/// <summary>
		/// UPDATE resources checksum in database if running on local environment.
		/// </summary>
		/// <param name="userConnection">Instance of user connection.</param>
		/// <param name="packageStorageChanges">Transport object to collect changes data.</param>
		/// <param name="storage">Package storage.</param>
		void UpdateResourcesChecksum(UserConnection userConnection, PackageStorageChangeCollection packageStorageChanges,
			PackageStorage storage);
	}
}
