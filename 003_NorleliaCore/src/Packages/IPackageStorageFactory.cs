/*
 * Creates a package storage for a directory path and a repository URI.
 */
namespace Norlelia.Core.Packages
{
	internal interface IPackageStorageFactory
	{
		PackageStorage GetPackageStorage(string storageDirectoryPath, string repositoryUri);
	}
}
