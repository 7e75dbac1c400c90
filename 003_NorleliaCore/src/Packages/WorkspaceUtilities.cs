/*
 * Package workspace operations tied to source control: locking schemas before edits, rolling
 * elements back to the stored repository revision, and pruning packages removed from the
 * repository. It also checks and fills the database copy of schema content and records a package's
 * repository revision. Most queries are scoped by the workspace id the class holds. Rollback
 * combines an SVN update, a database storage and an SVN storage, composing the two storages before
 * saving. The two interface members forward to same-named members of the class.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Common.IO;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Utility class for control operations with the package.
	/// </summary>
	public partial class WorkspaceUtilities : IPackageProvider, ISourceControlDBSynchronizer, IDBLockerManager {

		#region Fields: Private

		private static readonly ILog _svnLog = LogManager.GetLogger("Svn");
		private static readonly ILog _log = LogManager.GetLogger(typeof(WorkspaceUtilities)); 

		private static readonly Guid _sysPackagesSchemaUId = new Guid("95C5A559-0F91-4D4F-B0B3-62D226875916");
		/// <summary>
		/// Takes the middle part of a dotted name, dropping one trailing underscore suffix; greedy
		/// matching cuts at the last underscore. For example, Schema.MyPkg_1.js gives MyPkg,
		/// Schema.A_B_C.js gives A_B, and Schema.MyPkg.js gives MyPkg.
		/// </summary>
		private static readonly Regex _regexPackageName =
				new Regex(@"^\w+\.(((?<package>.*)_\w+)|(?<package>.*))\.\w+$");

		#endregion

		#region Methods: Public

		#region Methods: LOCK/UNLOCK packages

		/// <summary>
		/// Determines whether at least one of the selected schema is blocked by the other user.
		/// </summary>
		/// <param name="userConnection">user connection object.</param>
		/// <param name="packageName">Package name.</param>
		/// <param name="schemaNames">Schema name enumerable.</param>
		/// <param name="message">returned error message.</param>
		/// <param name="foreignLockedSchemas">Collection of block packages.</param>
		/// <returns>whether a package schema that does not belong to the user, whether a user who
		/// is not registered, who set the lock.</returns>
		public bool TryLockSchemas(UserConnection userConnection, string packageName, IEnumerable<string> schemaNames,
				out string message, out Dictionary<string, string> foreignLockedSchemas) {
			// The workspace query is narrowed to the requested schema names inside the one named
			// package, each compared on the name column of its table.
			Select schemasInfoSelect = GetSchemasInfoSelect(_workspaceId);
			schemasInfoSelect.And("SysSchema", ItemInfoNameAlias).In(Column.Parameters<string>(schemaNames));
			schemasInfoSelect.And("SysPackage", ItemInfoNameAlias).IsEqual(Column.Parameter(packageName));
			EntityCollection schemasInfoList = LoadItemsInfo(schemasInfoSelect);

			// The out dictionary is assigned before the foreign-package check, so callers get an
			// empty, non-null dictionary even when that check fails and false is returned.
			var internalForeignLockedSchemas = new Dictionary<string, string>();
			foreignLockedSchemas = internalForeignLockedSchemas;
			if (!ValidateForeignPackageElements(userConnection, schemasInfoList, out message)) {
				return false;
			}

			ILockerManager lockerManager = SourceControlUtilities.CreateLockerManager(userConnection);
			// Each lock conflict is recorded as schema name to the locker's name. A second
			// conflict for a name already present makes Dictionary.Add throw ArgumentException.
			lockerManager.LockError += (sender, args) => {
				internalForeignLockedSchemas.Add(args.ItemName, args.LockedByName);
			};
			// The handler is attached before this call, so LockError events raised while it runs
			// land in the dictionary.
			return TryLockSchemas(userConnection, schemasInfoList, out message, lockerManager);
		}

		#endregion

		public PackageStorageChangeCollection RollbackPackageElement(UserConnection userConnection,
			IEnumerable<Guid> changedElementUIds, PackageStorageObjectType elementsType) {
			// Only the first element UId picks the package, and an empty list passes Guid.Empty
			// on. The other UIds are used later to choose what to roll back.
			SysPackage package = GetPackageByElementUId(userConnection, changedElementUIds.FirstOrDefault(), elementsType);
			// Packages not bound to source control (neither checked out nor SourceControl) are left
			// untouched and yield an empty change collection.
			if (package.InstallType != SysPackageInstallType.Checkout
				&& package.InstallType != SysPackageInstallType.SourceControl) {
				return new PackageStorageChangeCollection();
			}
			ISourceControlAuthManager sourceControlAuthManager = SourceControlUtilities.CreateSourceControlAuthManager(userConnection);
			Uri packageRepositoryUri = sourceControlAuthManager.GetUriById(package.SysRepositoryId, package.Name);
			Uri packageUri = GetPackageUri(packageRepositoryUri, package.Name, package.Version);
			ISourceControlManager sourceControlManager = SourceControlUtilities.CreateSourceControlManager(userConnection);
			string packageDirectory = Path.Combine(userConnection.Workspace.PackageCopyPath, package.Name);
			// Updating the package folder to the stored RepositoryRevisionNumber brings the
			// working copy back to the revision last synchronized with the database, rather than
			// the repository's newest one.
			sourceControlManager.Update(packageUri, packageDirectory, package.RepositoryRevisionNumber, true);
			var packageDBStorage = new SinglePackageDBStorage(_appConnection, Workspace.Id, package.UId);
			packageDBStorage.Load();
			Package packageToRollback = packageDBStorage.GetPackageByUId(package.UId);
			// The chosen elements are marked not changed in the loaded database package before it
			// is composed with the SVN storage loaded from the updated working copy.
			SetElementsNotChangedState(packageToRollback, changedElementUIds, elementsType);
			SinglePackageSvnStorage singlePackageSvnStorage = new SinglePackageSvnStorage(userConnection, package, sourceControlManager);
			singlePackageSvnStorage.Load();
			PackageStorageComposer.Compose(singlePackageSvnStorage, packageDBStorage, false);
			SetPackageNotChangedStateByInstallType(packageDBStorage.Packages, SysPackageInstallType.Checkout);
			ICollection<PackageElementInfo> rollbackPackageElements =
				SpecifyRollbackPackageElements(packageDBStorage, changedElementUIds, elementsType);
			packageDBStorage.PackageInstallOptions = new PackageInstallOptions(userConnection.AppConnection);
			packageDBStorage.Save(singlePackageSvnStorage.GetPackageContentProvider(),
				out PackageStorageChangeCollection changes, null);
			// Save reports what it wrote in changes, and every change is then relabeled Deleted
			// whatever its original kind.
			changes.SetChangeType(PackageStorageObjectState.Deleted);
			// SVN locks are released only on the working-copy paths of the rolled-back elements.
			// After that, their database lock flag and changed flag are cleared to match.
			ICollection<string> lockedElementPaths = rollbackPackageElements.Select(item =>
				SourceControlPathUtilities.GetPackageElementPath(Workspace.PackageCopyPath,
					package.Name, item.ElementName, item.Type)).ToArray();
			sourceControlManager.UnlockContent(lockedElementPaths);
			SetElementsIsLockedStatus(rollbackPackageElements, false, elementsType, true);
			ClearElementsIsChangedStatus(rollbackPackageElements, elementsType);
			return GetChangesByPackageNames(changes, rollbackPackageElements);
		}

		/// <summary>
		/// Clean up the workspace from packages that are deleted on SVN.
		/// </summary>
		public void CleanUpWorkspace(UserConnection userConnection) {
			ISourceControlAuthManager authManager = SourceControlUtilities.CreateSourceControlAuthManager(userConnection);
			var packageStorage = new PackageDBStorage(_appConnection, _workspaceId);
			packageStorage.Load();
			ISourceControlManager sourceControlManager = CreateSourceControlManager(userConnection);
			var sourceControlStorage = new PackageSourceControlStorage(
				sourceControlManager, authManager, Workspace.PackageCopyPath, packageStorage.Packages);
			// One storage holds the workspace packages from the database and the other views them
			// through the working copy. Both go, with the managers, to CleanUpDBWorkspace.
			CleanUpDBWorkspace(userConnection, authManager, sourceControlManager, packageStorage, sourceControlStorage);
		}

		/// <summary>
		/// Gets a value indicating whether the workspace requires synchronization.
		/// </summary>
		/// <returns>Returns true if the workspace content needs to be synchronized.</returns>
		public bool GetIsNeedToInitializeSysSchemaContent(UserConnection userConnection) {
			Guid workspaceId = userConnection.Workspace.Id;
			// Counts source-code content rows whose schema belongs to a package of this workspace.
			int sysSchemaContentCount = new Select(userConnection)
									.Distinct()
									.Column(Func.Count(SysSchemaIdParameterName))
								.From("SysSchemaContent")
									.InnerJoin("SysSchema").On("SysSchema", ItemInfoIdAlias)
										.IsEqual("SysSchemaContent", SysSchemaIdParameterName)
									.InnerJoin("SysPackage").On("SysPackage", ItemInfoIdAlias)
										.IsEqual("SysSchema", SysPackageIdParameterName)
								.Where("ContentType").IsEqual(Column.Const(SchemaContentType.SourceCode))
									.And(SysWorkspaceIdParameterName).IsEqual(Column.Parameter(workspaceId))
								.ExecuteScalar<int>();
			// Counts this workspace's schemas managed by SourceCodeSchemaManager, joined through
			// SysPackage the same way.
			int sysSchemaItemCount = new Select(userConnection)
									.Distinct()
									.Column(Func.Count(ItemInfoIdAlias))
								.From("SysSchema")
									.InnerJoin("SysPackage").On("SysPackage", ItemInfoIdAlias)
										.IsEqual("SysSchema", SysPackageIdParameterName)
								.Where("ManagerName").IsEqual(Column.Parameter("SourceCodeSchemaManager"))
									.And(SysWorkspaceIdParameterName).IsEqual(Column.Parameter(workspaceId))
								.ExecuteScalar<int>();
			// Any difference means content must be initialized. For example, 12 source-code
			// schemas against 10 content rows gives true, and so does having more content rows
			// than schemas.
			return sysSchemaContentCount != sysSchemaItemCount;
		}

		/// <summary>
		/// Synchronizes the workspace schemas with their content.
		/// </summary>
		public void InitializeSysSchemaContent(Package package, PackageContentFileProvider fileProvider, ISchemaContentSaver schemaContentSaver) {
			// Saves content per schema by its manager: client unit schemas get JS and LESS,
			// source-code schemas get C#, and any other manager is skipped. Each stream is
			// disposed as soon as its save call returns.
			foreach (SchemaDescriptor schemaDescriptor in package.Schemas) {
				// This overload leaves PackageId empty, so savers see only the name, UId and
				// package name.
				ItemDescriptor itemDescriptor = ItemDescriptor.GetFromSchemaDescriptor(schemaDescriptor, package.Name);
				if (schemaDescriptor.ManagerName == "ClientUnitSchemaManager") {
					// A null stream from the file provider still reaches the saver, since using
					// ignores null on dispose.
					using (Stream jsStream = fileProvider.GetSchemaJs(package, schemaDescriptor)) {
						schemaContentSaver.SaveJs(itemDescriptor, jsStream);
					}
					using (Stream lessStream = fileProvider.GetSchemaLess(package, schemaDescriptor)) {
						schemaContentSaver.SaveLess(itemDescriptor, lessStream);
					}
					continue;
				}
				if (schemaDescriptor.ManagerName == "SourceCodeSchemaManager") {
					using (Stream csContentStream = fileProvider.GetSchemaCs(package, schemaDescriptor)) {
						schemaContentSaver.SaveCs(itemDescriptor, csContentStream);
					}
				}
			}
		}

		/// <summary>
		/// Save new SVN revision number of the package.
		/// </summary>
		/// <param name="packageId">Package identifier.</param>
		/// <param name="revisionNumber">Revision number of the package content in the SVN repository.</param>
		public void UpdatePackageRepositoryRevisionNumber(Guid packageId, int revisionNumber) {
			// Runs through SystemUserConnection rather than a caller's connection. A packageId
			// that matches no SysPackage row changes nothing and raises no error.
			new Update(SystemUserConnection, "SysPackage")
				.Set("RepositoryRevisionNumber", Column.Parameter(revisionNumber))
				.Where(ItemInfoIdAlias).IsEqual(Column.Parameter(packageId))
				.Execute();
		}
		
		/// <summary>
		/// These explicit interface members forward to the class's own methods, so interface
		/// callers and direct callers share one implementation.
		/// </summary>
		bool IPackageProvider.GetIsPackageForeignByUId(UserConnection userConnection, Guid uid) {
			return GetIsPackageForeignByUId(userConnection, uid);
		}

		Guid IPackageProvider.GetCustomPackageUId(UserConnection userConnection) {
			return GetCustomPackageUId(userConnection);
		}

		#endregion

	}
}
