/*
 * Saves package resources and exposes the item errors.
 */
namespace Norlelia.Core.Packages
{
	internal interface IPackageResourcesStorage
	{
		PackageStorageItemErrors ItemErrors { get; }
		void Save();
	}
}
