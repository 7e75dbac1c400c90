/*
 * Runs source-control operations on a package: it lists the package's storage changes, and it
 * commits the package with a log message through a lock manager.
 */
using Norlelia.Common;
using Norlelia.Core.Configuration;
using Norlelia.Core.Packages;
namespace Norlelia.Core.DesignMode
{
	internal interface ISourceControlOperationProvider
	{
		PackageStorageChangeCollection GetPackageStorageChanges(SysPackage package);
		CommitResult Commit(SysPackage package, string logMessage, ILockerManager lockerManager);
	}
}
