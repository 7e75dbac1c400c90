/*
 * Source-control operations that rebuild the package's working copy before use. Before changes are
 * computed or a commit is made, the working copy is cleared and the package is exported into it
 * again, so the diff and the commit start from a fresh export. It supplies the full
 * SinglePackageSvnStorage to the shared base workflow.
 */
namespace Norlelia.Core.DesignMode
{
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Packages;

	internal class DBSourceControlOperationProvider : SourceControlOperationProvider
	{

		#region Constants: Protected

		protected const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Constructors: Public

		public DBSourceControlOperationProvider(UserConnection userConnection, ISourceControlManager sourceControlManager,
				ISourceControlAuthManager sourceControlAuthManager) : base(userConnection, sourceControlManager,
					sourceControlAuthManager) {
		}

		#endregion

		#region Methods: Internal

		internal override SinglePackageSvnStorage CreateSingleSvnStorage(SysPackage package) {
			return new SinglePackageSvnStorage(UserConnection, package, SourceControlManager);
		}

		#endregion

		#region Methods: Public

		public sealed override PackageStorageChangeCollection GetPackageStorageChanges(SysPackage package) {
			ValidateUtilities.CheckArgumentNull(package, "package");
			var svnSaveType = GetSourceControlSaveType(package);
			// Order matters here: the save type is passed to ClearWorkingCopy, the export runs
			// after the clear, and changes are read only once the export is in place.
			ClearWorkingCopy(package, svnSaveType);
			UploadAndSavePackageToWorkingCopy(package);
			return GetPackageStorageChangeCollection(package);
		}

		public sealed override CommitResult Commit(SysPackage package, string logMessage, ILockerManager lockerManager) {
			ValidateUtilities.CheckArgumentNull(lockerManager, "lockerManager");
			var canCommit = ValidatePreCommit(package, lockerManager);
			// Any result other than Success skips all working-copy and commit work and is returned
			// as is.
			if (canCommit == CommitResult.Success) {
				var svnSaveType = GetSourceControlSaveType(package);
				ClearWorkingCopy(package, svnSaveType);
				UploadAndSavePackageToWorkingCopy(package);
				int commitRevisionInfo = SourceControlCommitter.CommitPackage(package, Workspace.PackageCopyPath,
					logMessage, svnSaveType);
				PostCommitPreparing(package, commitRevisionInfo);
			}
			return canCommit;
		}

		#endregion
	}
}
