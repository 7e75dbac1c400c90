/*
 * Tells, through a user connection, whether a package UId is foreign, and gets the custom package
 * UId.
 */
using Norlelia.Core.DB;
using Norlelia.Core.Factories;
using Norlelia.Core.Store;
namespace Norlelia.Core.Packages
{
	internal interface IPackageProvider
	{
		bool GetIsPackageForeignByUId(UserConnection userConnection, System.Guid uid);
		System.Guid GetCustomPackageUId(UserConnection userConnection);
	}
}
