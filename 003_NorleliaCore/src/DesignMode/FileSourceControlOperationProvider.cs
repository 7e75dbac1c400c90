/*
 * Source-control operations that read changes straight from the package's existing working copy,
 * without clearing it or exporting the package into it first.
 * SinglePackageNoSchemaContentSvnStorage serves as the per-package SVN storage. On commit the
 * package is exported once, and the first Package from that export goes to the committer along
 * with the SysPackage.
 */
namespace Norlelia.Core.DesignMode
{
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Packages;

	internal class FileSourceControlOperationProvider : SourceControlOperationProvider
	{

		#region Constructors: Public

		public FileSourceControlOperationProvider(UserConnection userConnection, ISourceControlManager sourceControlManager,
				ISourceControlAuthManager sourceControlAuthManager) : base(userConnection, sourceControlManager,
					sourceControlAuthManager) {
		}

		#endregion

		#region Methods: Internal

		internal override SinglePackageSvnStorage CreateSingleSvnStorage(SysPackage package) {
			return new SinglePackageNoSchemaContentSvnStorage(UserConnection, package, SourceControlManager);
		}

		#endregion

		#region Methods: Public

		public sealed override PackageStorageChangeCollection GetPackageStorageChanges(SysPackage package) {
			ValidateUtilities.CheckArgumentNull(package, "package");
			// Unlike the database provider, no clear or export runs before the changes are
			// collected.
			return GetPackageStorageChangeCollection(package);
		}

		public sealed override CommitResult Commit(SysPackage package, string logMessage, ILockerManager lockerManager) {
			ValidateUtilities.CheckArgumentNull(lockerManager, "lockerManager");
			var canCommit = ValidatePreCommit(package, lockerManager);
			if (canCommit == CommitResult.Success) {
				PackageSvnStorage packageSvnStorage = UploadAndSavePackageToWorkingCopy(package);
				var svnSaveType = GetSourceControlSaveType(package); 
				// FirstOrDefault gives null when the storage holds no packages, and that null
				// reaches CommitPackage unchanged.
				Package uploadedPackage = packageSvnStorage.Packages.FirstOrDefault();
				int commitRevisionInfo = SourceControlCommitter.CommitPackage(package, uploadedPackage,
					Workspace.PackageCopyPath, logMessage, svnSaveType);
				PostCommitPreparing(package, commitRevisionInfo);
			}
			return canCommit;
		}

		#endregion
	}
}
