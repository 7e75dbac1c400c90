/*
 * Maintains the package hierarchy rows for one workspace. ClearPackageHierarchy deletes every
 * SysPackageHierarchy row of the workspace through the user connection, and UpdatePackageHierarchy
 * rebuilds the hierarchy by calling a stored procedure. When a DBExecutor is supplied, the
 * procedure runs on that executor, for example inside an existing connection; otherwise it runs on
 * its own.
 */
using System;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.DB;

namespace Norlelia.Core.Packages
{

	#region Class: PackageHierarchyManager

	internal class PackageHierarchyManager : IPackageHierarchyManager
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly Guid _workspaceId;
		private readonly DBExecutor _dbExecutor;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// The userConnection must not be null and the workspaceId must not be empty, while
		/// dbExecutor may be left null.
		/// </summary>
		public PackageHierarchyManager(UserConnection userConnection, Guid workspaceId, DBExecutor dbExecutor = null) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentEmpty(workspaceId, "workspaceId");
			_userConnection = userConnection;
			_workspaceId = workspaceId;
			_dbExecutor = dbExecutor;
		}

		#endregion

		#region Properties: Private

		private UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		private Guid WorkspaceId {
			get {
				return _workspaceId;
			}
		}

		private DBExecutor DBExecutor {
			get {
				return _dbExecutor;
			}
		}

		#endregion

		#region Methods: Public

		public void ClearPackageHierarchy() {
			new Delete(UserConnection)
			.From("SysPackageHierarchy")
			.Where("SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
			.Execute();
		}

		public void UpdatePackageHierarchy() {
			var storedProcedure = new StoredProcedure(UserConnection, "tsp_ActualizePackageHierarchy")
				.WithParameter("SysWorkspaceId", WorkspaceId) as StoredProcedure;
			// The stored procedure is qualified with the database engine's system package name
			// before it runs.
			storedProcedure.PackageName = _userConnection.DBEngine.SystemPackageName;
			if (DBExecutor == null) {
				storedProcedure.Execute();
			} else {
				storedProcedure.Execute(DBExecutor);
			}
		}

		#endregion

	}

	#endregion

}
