/*
 * Base for commit providers that check a package may be committed, choose between updating an
 * existing working copy and importing a new package, write database package content into the
 * working copy, and afterwards sync revision number, checksums and flags back to the database.
 * Derived classes supply the SVN storage and the commit itself. The DB determiner, synchronizer
 * and committer are built on first use with defaults and can be replaced through their setters.
 * The working copy for a package is always the folder named after the package under the
 * workspace's package copy path.
 */
namespace Norlelia.Core.DesignMode
{
	#region Using Directives

	using System;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Packages;

	#endregion

	internal abstract class SourceControlOperationProvider : ISourceControlOperationProvider
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly ISourceControlAuthManager _sourceControlAuthManager;
		private readonly ISourceControlManager _sourceControlManager;
		/// <summary>
		/// Built on first read of PackageDBDeterminer unless a setter supplied one.
		/// </summary>
		private IPackageDBDeterminer _packageDBDeterminer;
		private ISourceControlDBSynchronizer _sourceControlDBSynchronizer;
		private ISourceControlPackageCommiter _sourceControlCommitter;

		#endregion

		#region Constructors: Protected

		protected SourceControlOperationProvider(UserConnection userConnection,
				ISourceControlManager sourceControlManager, ISourceControlAuthManager sourceControlAuthManager) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(sourceControlManager, "sourceControlManager");
			ValidateUtilities.CheckArgumentNull(sourceControlAuthManager, "sourceControlAuthManager");
			_userConnection = userConnection;
			_sourceControlAuthManager = sourceControlAuthManager;
			_sourceControlManager = sourceControlManager;
		}

		#endregion

		#region Properties: Protected

		protected UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		protected ISourceControlAuthManager SourceControlAuthManager {
			get {
				return _sourceControlAuthManager;
			}
		}

		protected ISourceControlManager SourceControlManager {
			get {
				return _sourceControlManager;
			}
		}

		protected AppConnection AppConnection {
			get {
				return _userConnection.AppConnection;
			}
		}

		protected SysWorkspace Workspace {
			get {
				return _userConnection.AppConnection.Workspace;
			}
		}

		#endregion

		#region Abstract methods: Internal

		internal abstract SinglePackageSvnStorage CreateSingleSvnStorage(SysPackage package);
		public abstract PackageStorageChangeCollection GetPackageStorageChanges(SysPackage package);
		public abstract CommitResult Commit(SysPackage package, string logMessage, ILockerManager lockerManager);

		#endregion

		#region Properties: Internal

		internal IPackageDBDeterminer PackageDBDeterminer {
			get {
				// A value assigned through the setter is returned as is; otherwise a default is
				// made from the user connection.
				return _packageDBDeterminer ?? (_packageDBDeterminer = new PackageDBDeterminer(UserConnection));
			}
			set {
				_packageDBDeterminer = value;
			}
		}

		internal ISourceControlDBSynchronizer SourceControlDBSynchronizer {
			get {
				// Bound to the workspace id current at first access; the cached instance keeps
				// that id afterwards.
				return _sourceControlDBSynchronizer ??
						(_sourceControlDBSynchronizer = new WorkspaceUtilities(AppConnection, Workspace.Id));
			}
			set {
				_sourceControlDBSynchronizer = value;
			}
		}

		internal ISourceControlPackageCommiter SourceControlCommitter {
			get {
				if (_sourceControlCommitter == null) {
					// The committer is built once with a fresh URI generator and the same manager
					// and auth manager held by this provider.
					BasePackageUriGenerator packageUriGenerator = PackageUriGeneratorFactory.CreateInstance();
					_sourceControlCommitter = new ConfigurationSourceControlManager(
						_sourceControlManager, packageUriGenerator, SourceControlAuthManager);
				}
				return _sourceControlCommitter;
			}
			set {
				_sourceControlCommitter = value;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Only the illegal-URL exception is mapped to false; any other exception from the
		/// accessibility check propagates.
		/// </summary>
		private bool GetIsPathExists(Uri sourceControlPathUri) {
			try {
				_sourceControlManager.ValidateAccessibility(sourceControlPathUri);
				return true;
			} catch (SourceControlOperationIllegalUrlException) {
				return false;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Virtual so derived classes can substitute the database storage.
		/// </summary>
		protected virtual SinglePackageDBStorage CreateSingleDBStorage(Guid packageUId) {
			return new SinglePackageDBStorage(AppConnection, Workspace.Id, packageUId);
		}

		protected bool GetIsCustomPackage(Guid packageUId) {
			// The custom package UId is fetched again on every call.
			Guid customPackageUId = PackageDBDeterminer.GetCustomPackageUId();
			return packageUId == customPackageUId;
		}

		/// <summary>
		/// Gets package Uri, using package item's fields.
		/// </summary>
		protected Uri GetPackageUri(SysPackage package) {
			// The repository URI comes from the package's repository id and name; the generator
			// then adds name and version to form the package path.
			Uri repositoryUri = SourceControlAuthManager.GetUriById(package.SysRepositoryId, package.Name);
			BasePackageUriGenerator uriGenerator = PackageUriGeneratorFactory.CreateInstance();
			return uriGenerator.GetPackageUri(repositoryUri, package.Name, package.Version);
		}

		/// <summary>
		/// Gets save type by package state: <see cref="SourceControlSaveType.Update"/> - update working copy and
		/// <see cref="SourceControlSaveType.Import"/> - create package in repository.
		/// </summary>
		protected SourceControlSaveType GetSourceControlSaveType(SysPackage package) {
			// A workspace PackageCopyPath of C:\wc and package name Pkg give the folder C:\wc\Pkg.
			string packageWcPath = Path.Combine(Workspace.PackageCopyPath, package.Name);
			if (_sourceControlManager.GetIsUnderSourceControl(packageWcPath)) {
				return SourceControlSaveType.Update;
			}
			Uri packageUri = GetPackageUri(package);
			// No local working copy but an existing repository path means an import would collide,
			// so this case throws instead of returning a save type.
			if (GetIsPathExists(packageUri)) {
				throw new SourceControlOperationException(SvnManager.GetSvnExceptionMainMessage());
			}
			// Import is chosen only when neither a working copy nor a repository path exists.
			return SourceControlSaveType.Import;
		}

		protected void PostCommitPreparing(SysPackage package, int revisionNumber) {
			// The database write is skipped when the recorded revision already matches.
			if (package.RepositoryRevisionNumber != revisionNumber) {
				SourceControlDBSynchronizer.UpdatePackageRepositoryRevisionNumber(package.Id, revisionNumber);
			}
			// Changes are computed before the checksum updates that consume them.
			PackageStorageChangeCollection packageStorageChanges = GetPackageStorageChangeCollection(package);
			PackageStorage singleSvnStorage = CreateSingleSvnStorage(package);
			PackageLoadOptions loadOptions = singleSvnStorage.LoadOptions;
			// Only schemas and resources are loaded, as they are the only parts whose checksums
			// are updated below.
			loadOptions.LoadPackageData = false;
			loadOptions.LoadSchemas = true;
			loadOptions.LoadReferenceAssemblies = false;
			loadOptions.LoadSqlScripts = false;
			loadOptions.LoadPackagesDependencies = false;
			loadOptions.LoadResources = true;
			SourceControlDBSynchronizer.UpdateSchemasChecksum(UserConnection, packageStorageChanges, singleSvnStorage);
			SourceControlDBSynchronizer.UpdateResourcesChecksum(UserConnection, packageStorageChanges, singleSvnStorage);
			// Flags are cleared after the checksums are stored.
			SourceControlDBSynchronizer.ClearIsChangedStatus(package.Id);
			SourceControlDBSynchronizer.ClearIsLockedStatus(package.Id);
		}

		/// <summary>
		/// Loads package and save it in work copy.
		/// </summary>
		protected PackageSvnStorage UploadAndSavePackageToWorkingCopy(SysPackage package) {
			SinglePackageSvnStorage packageSvnStorage = CreateSingleSvnStorage(package);
			SinglePackageDBStorage packageDBStorage = CreateSingleDBStorage(package.UId);
			PackageStorageChangeCollection packageStorageChanges = new PackageStorageChangeCollection();
			SourceControlDBSynchronizer.ComposeSourceControlPackages(packageSvnStorage, packageDBStorage,
				packageStorageChanges);
			// The out parameter replaces the collection that was passed to
			// ComposeSourceControlPackages.
			packageSvnStorage.Save(packageDBStorage.GetPackageContentProvider(), out packageStorageChanges);
			return packageSvnStorage;
		}

		protected PackageStorageChangeCollection GetPackageStorageChangeCollection(SysPackage package) {
			PackageSvnStorage packageSvnStorage = CreateSingleSvnStorage(package);
			PackageDBStorage packageDBStorage = CreateSingleDBStorage(package.UId);
			PackageStorageChangeCollection packageStorageChanges = new PackageStorageChangeCollection();
			SourceControlDBSynchronizer.ComposeSourceControlPackages(packageSvnStorage, packageDBStorage,
				packageStorageChanges);
			// The result comes from the SVN storage, not from the local collection filled by the
			// compose step.
			return packageSvnStorage.GetPackageStorageChangeCollection();
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Checks run in order and the first failing one decides the result; a null package counts
		/// as nothing to commit.
		/// </summary>
		internal virtual CommitResult ValidatePreCommit(SysPackage package, ILockerManager lockerManager) {
			if (package == null) {
				return CommitResult.NoChangesToCommit;
			}
			if (GetIsCustomPackage(package.UId)) {
				return CommitResult.ErrorCustomPackageCommit;
			}
			if (package.InstallType == SysPackageInstallType.Binary) {
				return CommitResult.ErrorBinaryPackageCommit;
			}
			if (!package.IsUnderSourceControl) {
				return CommitResult.ErrorPackageIsNotUnderRevisionControl;
			}
			// Can throw SourceControlOperationException when the repository path exists without a
			// working copy.
			SourceControlSaveType sourceControlSaveType = GetSourceControlSaveType(package);
			// Lock and outdated-copy checks apply only to an existing working copy; an import has
			// no prior revision to compare.
			if (sourceControlSaveType == SourceControlSaveType.Update) {
				if (lockerManager.GetIsPackageHasForeignLock(package.Name)) {
					return CommitResult.ErrorPackageIsLockedByAnotherUser;
				}
				string packageWcPath = Path.Combine(Workspace.PackageCopyPath, package.Name);
				if (SourceControlManager.GetIsUpdateNeed(packageWcPath, package.RepositoryRevisionNumber)) {
					return CommitResult.ErrorWorkingCopyIsOutdated;
				}
			}
			return CommitResult.Ok;
		}

		/// <summary>
		/// Update working copy or remove or revert or update and revert changes or it depends on save type.
		/// </summary>
		protected internal void ClearWorkingCopy(SysPackage package, SourceControlSaveType sourceControlSaveType) {
			string packageWcPath = Path.Combine(Workspace.PackageCopyPath, package.Name);
			if (sourceControlSaveType == SourceControlSaveType.Update) {
				Uri packageUri = GetPackageUri(package);
				// Brings the working copy to the package's recorded revision, then reverts local
				// edits.
				SourceControlManager.Update(packageUri, packageWcPath, package.RepositoryRevisionNumber, true);
				SourceControlManager.Revert(packageWcPath);
			} else {
				// For an import there is no versioned copy to revert, so the folder is deleted
				// recursively if present.
				if (Directory.Exists(packageWcPath)) {
					Directory.Delete(packageWcPath, true);
				}
			}
		}

		#endregion
	}
}
