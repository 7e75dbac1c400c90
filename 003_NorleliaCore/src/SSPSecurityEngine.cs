/*
 * Restricts which entity schemas a site or portal user can work with, on top of the PostgreSQL
 * security engine. It lazily loads the names of schemas in the current workspace's access list,
 * then answers schema-rights queries from that set. Listed schemas defer to the base engine.
 * Unlisted schemas that the system schema manager knows get read-only rights, and all others get
 * none. Record default-rights queries are widened with read, edit and delete rights for the user's
 * account-linked organisation roles. Every schema is reported as administered by operations.
 */
namespace Norlelia.Core
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using Norlelia.Common;
    using Norlelia.Core.Configuration;
    using Norlelia.Core.DB;

    #endregion

    /// <summary>
    /// Provides means for functionality of operations via site or portal.
    /// </summary>
    // DBSecurityEngine leaves the deny-rights condition abstract; the engine of the database gives it.
    public class SSPSecurityEngine : PostgreSqlSecurityEngine
    {

        #region Fields: Private

        /// <summary>
        /// Cache of allowed schema names. It stays null until the first read of SchemaAccessNames
        /// and is then filled once.
        /// </summary>
        private HashSet<string> _schemaAccessNames;

        #endregion

        #region Properties: Private

        private HashSet<string> SchemaAccessNames {
            get {
                if (_schemaAccessNames == null) {
                    InitializeSchemaAccess();
                }
                return _schemaAccessNames;
            }
        }

        #endregion

        #region Methods: Private

        /// <summary>
        /// Creates the set before running the query, so the reader callback can add to it. The
        /// query joins the access list to the current workspace's schemas on schema UId and
        /// collects their names.
        /// </summary>
        private void InitializeSchemaAccess() {
            if (_schemaAccessNames == null) {
                _schemaAccessNames = new HashSet<string>();
                Select schemaAccessSelect = new Select(UserConnection)
                    .Column("WorkspaceSchema", "Name").As("Name")
                    .From("SysSSPEntitySchemaAccessList").As("SchemaAccess")
                    .InnerJoin("VwSysEntitySchemaInWorkspace").As("WorkspaceSchema")
                        .On("WorkspaceSchema", "UId").IsEqual("SchemaAccess", "EntitySchemaUId")
                    .Where("WorkspaceSchema", "SysWorkspaceId").IsEqual(Column.Parameter(UserConnection.Workspace.Id))
                        as Select;
                schemaAccessSelect.ExecuteReader(dataReader => {
                    string schemaName = dataReader.GetColumnValue<string>("Name");
                    // Names are added only once, so a schema listed twice in the access table
                    // still yields a single entry.
                    _schemaAccessNames.AddIfNotExists(schemaName);
                });
            }
        }

        /// <summary>
        /// Returns ids of organisation-type roles the user belongs to that have both an account and
        /// a parent role, because "Not().IsNull()" keeps only non-null values. A user with no such
        /// roles gets an empty collection.
        /// </summary>
        private Collection<Guid> GetUserAccountAdminUnitIds(Guid userId) {
            Select select = new Select(UserConnection)
                .Column("Role", "Id")
                .From("SysAdminUnitInRole")
                .InnerJoin("SysAdminUnit").As("Role")
                    .On("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual("Role", "Id")
                .Where("SysAdminUnitId").IsEqual(Column.Parameter(userId))
                    .And("Role", "SysAdminUnitTypeValue").IsEqual(Column.Parameter(SysAdminUnitType.Organisation))
                    .And("Role", "AccountId").Not().IsNull()
                    .And("Role", "ParentRoleId").Not().IsNull()
                as Select;
            var accountAdminUnitIds = new Collection<Guid>();
            select.ExecuteReader(dataReader => {
                accountAdminUnitIds.Add(dataReader.GetColumnValue<Guid>("Id"));
            });
            return accountAdminUnitIds;
        }

        /// <summary>
        /// Wraps the given rights query as the subquery "DefRights" and selects a constant where
        /// the grantee is the given unit. The result is true when at least one row comes back.
        /// </summary>
        private bool GetIsDefAccountAdminUnitRightExists(Guid accountAdminUnitId, Select defRightsSelect) {
            Select select = new Select(UserConnection)
                .Column(Column.Const(1))
                .From(defRightsSelect).As("DefRights")
                .Where("DefRights", "GranteeSysAdminUnitId").IsEqual(Column.Parameter(accountAdminUnitId))
                    as Select;
            // Opens or reuses a connection through the user connection. The using blocks dispose
            // the executor and reader even when reading throws.
            using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
                using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
                    return dataReader.Read();
                }
            }
        }

        private bool GetIsEntitySchemaAccessAllow(string schemaName) {
            return SchemaAccessNames.Contains(schemaName);
        }

        /// <summary>
        /// A schema counts as "system" only when it is absent from the access list and the system
        /// schema manager can find it by name.
        /// </summary>
        private bool GetIsSystemEntitySchema(string schemaName) {
            return !GetIsEntitySchemaAccessAllow(schemaName)
                && UserConnection.SystemEntitySchemaManager.FindItemByName(schemaName) != null;
        }

        #endregion

        #region Methods: Protected

        /// <summary>
        /// Determines rights for schema operations.
        /// </summary>
        protected virtual SchemaOperationRightLevels GetBaseEntitySchemaOperationsRightLevel(string name) {
            return base.GetEntitySchemaOperationsRightLevel(name);
        }

        /// <summary>
        /// Determines rights for schema operations for userId.
        /// </summary>
        protected virtual SchemaOperationRightLevels GetBaseEntitySchemaOperationsRightLevel(Guid userId, string name) {
            return base.GetEntitySchemaOperationsRightLevel(userId, name);
        }

        /// <summary>
        /// Starts from the base default-rights query and, for each account role of the user, unions
        /// three extra rights queries (read, edit, delete). The existence check receives the select
        /// being built. Units already unioned earlier in the loop are therefore seen by later
        /// checks, and the same unit is never added twice.
        /// </summary>
        internal override Select GetRecordDefRightsSelect(Guid userId, QueryParameter schemaUIdParameter) {
            Select select = base.GetRecordDefRightsSelect(userId, schemaUIdParameter);
            foreach (Guid accountAdminUnitId in GetUserAccountAdminUnitIds(userId)) {
                // Empty GUIDs are skipped, so no rights rows are built for an empty grantee.
                if (accountAdminUnitId.IsEmpty()) {
                    continue;
                }
                if (!GetIsDefAccountAdminUnitRightExists(accountAdminUnitId, select)) {
                    var accountAdminUnitParameter = new QueryParameter(accountAdminUnitId);
                    select.Union(GetRecordDefRightsSelectByOperation(
                        accountAdminUnitParameter, EntitySchemaRecordRightOperation.Read))
                        .Union(GetRecordDefRightsSelectByOperation(
                            accountAdminUnitParameter, EntitySchemaRecordRightOperation.Edit))
                        .Union(GetRecordDefRightsSelectByOperation(
                            accountAdminUnitParameter, EntitySchemaRecordRightOperation.Delete));
                }
            }
            return select;
        }

        #endregion

        #region Methods: Public

        public override SchemaOperationRightLevels GetEntitySchemaOperationsRightLevel(Guid userId, string schemaName) {
            // Order matters: the system check runs first, so an unlisted system schema gets
            // CanRead rather than None. For example, an unlisted schema found by the system
            // manager returns CanRead. An unlisted schema it cannot find returns None, and a
            // listed schema goes to the base engine.
            if (GetIsSystemEntitySchema(schemaName)) {
                return SchemaOperationRightLevels.CanRead;
            }
            if (!GetIsEntitySchemaAccessAllow(schemaName)) {
                return SchemaOperationRightLevels.None;
            }
            return GetBaseEntitySchemaOperationsRightLevel(userId, schemaName);
        }

        /// <summary>
        /// Same three-way decision as the userId overload, without a specific user.
        /// </summary>
        public override SchemaOperationRightLevels GetEntitySchemaOperationsRightLevel(string schemaName) {
            if (GetIsSystemEntitySchema(schemaName)) {
                return SchemaOperationRightLevels.CanRead;
            }
            if (!GetIsEntitySchemaAccessAllow(schemaName)) {
                return SchemaOperationRightLevels.None;
            }
            return GetBaseEntitySchemaOperationsRightLevel(schemaName);
        }

        /// <summary>
        /// Every schema is reported as administered by operations, whatever its UId.
        /// </summary>
        public override bool GetIsEntitySchemaAdministratedByOperations(Guid schemaUId) {
            return true;
        }

        public override bool GetIsEntitySchemaAdministratedByOperations(string schemaName) {
            return true;
        }

        #endregion
    }

}
