namespace Norlelia.Core.Packages
{
	using System;

	/// <summary>
	/// Creation of package storages through <see cref="IPackageStorageFactory"/>.
	/// </summary>
	internal static class PackageStorageFactoryExtensions
	{

		#region Methods: Public

		/// <summary>
		/// Storage of the packages in the given directory, read from the given repository.
		/// </summary>
		public static PackageStorage Create(this IPackageStorageFactory factory, string storageDirectoryPath,
				string repositoryUri) {
			return factory.GetPackageStorage(storageDirectoryPath, repositoryUri);
		}

		/// <summary>
		/// Storage of the packages of the current workspace, kept in the database. Only a
		/// <see cref="PackageStorageFactory"/> knows the application it serves.
		/// </summary>
		public static PackageStorage Create(this IPackageStorageFactory factory) {
			if (factory is PackageStorageFactory packageStorageFactory) {
				return packageStorageFactory.CreateWorkspaceStorage();
			}
			throw new NotSupportedException(factory.GetType().FullName);
		}

		#endregion

	}
}
