/*
 * Answers and stores rights for the current user and for other users: admin operations, the Can*
 * flags on an entity schema (read, append, edit, delete), column rights, and rights on single
 * records. Most reads follow one rule: among rights rows whose SysAdminUnitId is a role the user
 * belongs to (through SysAdminUnitInRole), the row with the lowest Position wins, and the
 * Can*Everything admin operations are OR-ed on top. Current-user answers are kept in session cache
 * items, while other users' answers go to prefixed application cache stores that the Clear*Cache
 * methods expire. Initialize and SetCurrentUserInfo must run before any other member, because
 * every query uses the connection and user id they set. Most writers first check an admin
 * operation, then update an existing row or insert a new one; where rows are ordered by Position,
 * they call tsp_SetRecordPosition in the same transaction.
 */
namespace Norlelia.Core.DB
{
	#region Imports

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Linq;
	using System.Text;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.OperationLog;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Store;

	#endregion

	/// <summary>
	/// Класс реализует методы позволяющие работать системе безопасности.
	/// </summary>
	public abstract class DBSecurityEngine : IOperationRightsChecker
	{

		#region Constants: Private
		
		/// <summary>
		/// Name of the table that holds per-schema CanRead/CanAppend/CanEdit/CanDelete flags for
		/// operations run through external services. GetExtServiceOperationsRightLevel reads it,
		/// and the SetExtService* and DeleteExtService* methods write to it.
		/// </summary>
		private const string ExtServiceOperationsRightSchemaName = "SysExtServiceOperationRight";
		/// <summary>
		/// Name of the table that holds per-schema Can* flags for roles and users. Every read and
		/// write of entity-schema operation rights in this class targets it, including the preload
		/// in GetEntitySchemaOperationsRightLevels.
		/// </summary>
		private const string EntitySchemaOperationsRightSchemaName = "SysEntitySchemaOperationRight";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Login of the current user, set together with the id by SetCurrentUserInfo.
		/// GetUserAdminUnitCollection(string) compares a login against it so the current user's
		/// cached collection can be reused.
		/// </summary>
		private string _currentUserName;
		/// <summary>
		/// In this class it is only ever reset to null, by ClearAdminUnitExpressionsCache, when the
		/// admin units of the current user change.
		/// </summary>
		private QueryColumnExpressionCollection _currentUserAdminUnitExpressions;

		/// <summary>
		/// Lazily built select reused by GetEntitySchemaRecordRightLevelRecordIdWithOwnerIgnoring.
		/// Its From is pointed at a new table on every call, so one instance serves the rights
		/// tables of all record-administrated schemas.
		/// </summary>
		private Select _recordRightLevelRecordIdSelect;
		/// <summary>
		/// Cached insert into a record rights table. GetRecordRightInsert builds it once and
		/// retargets it with Into on every call, and callers fill its named parameters before
		/// running it.
		/// </summary>
		private Insert _recordRightInsert;

		/// <summary>
		/// Backing field of RecordRightUpdate. ExecuteUpdateEntitySchemaRecordRightLevel reads this
		/// field directly, so the property must already have been read once in the same flow to
		/// build it.
		/// </summary>
		private Update _recordRightUpdate;
		/// <summary>
		/// Backing field of BaseSSPUserGroupSelect. It is filled on first use by
		/// InitializeBaseSSPUserGroupSelect and then shared by the two SSP group lookups.
		/// </summary>
		private Select _baseSSPUserGroupSelect;
		#endregion

		#region Properties: Private

		/// <summary>
		/// Update for one row of a record rights table. It is built once with an empty table name,
		/// and callers set Source to the real rights table and fill RecordId and SourceId before
		/// ExecuteUpdateEntitySchemaRecordRightLevel fills the rest. SourceId is declared with the
		/// Guid data type, unlike the other placeholders, and callers set it to a source id or to
		/// null.
		/// </summary>
		private Update RecordRightUpdate {
			get {
				if (_recordRightUpdate == null) {
					_recordRightUpdate = new Update(UserConnection, string.Empty)
							.Set("Operation", new QueryParameter("Operation", null))
							.Set("RightLevel", new QueryParameter("RightLevel", null))
							.Set("SourceId", new QueryParameter("SourceId", null, UserConnection.DataValueTypeManager.GetInstanceByName("Guid")))
							.Set("ModifiedById", new QueryParameter("ModifiedById", null))
							.Set("ModifiedOn", new QueryParameter("ModifiedOn", null))
							.Where("Id").IsEqual(new QueryParameter("RecordId", null)) as Update;
					// Called once after the statement is built, before any caller looks up
					// parameters by name with Parameters.GetByName.
					_recordRightUpdate.InitializeParameters();
				}
				return _recordRightUpdate;
			}
		}
		/// <summary>
		/// Select of the Id and Name of top-level organisation units with SSP connection type.
		/// GetSysSSPUserGroupId and GetSysSSPUserGroupName share it and read only its first row.
		/// </summary>
		private Select BaseSSPUserGroupSelect {
			get {
				if (_baseSSPUserGroupSelect == null) {
					InitializeBaseSSPUserGroupSelect();
				}
				return _baseSSPUserGroupSelect;
			}
		}

		/// <summary>
		/// Workspace of the connection, read once and kept. It holds the lists of schemas
		/// administrated by operations, records and columns that the Get/Set administration methods
		/// consult and change in place.
		/// </summary>
		private Configuration.SysWorkspace _workspace;
		private Configuration.SysWorkspace Workspace {
			get {
				return _workspace ?? (_workspace = UserConnection.Workspace);
			}
		}

		/// <summary>
		/// Cached system schema manager. GetRecordRightsSchema uses it to resolve SysAdminUnit and
		/// SysEntitySchemaRecRightSource as reference schemas of the rights columns.
		/// </summary>
		private Entities.SystemEntitySchemaManager _systemEntitySchemaManager;
		private Entities.SystemEntitySchemaManager SystemEntitySchemaManager {
			get {
				return _systemEntitySchemaManager ?? (_systemEntitySchemaManager = UserConnection.SystemEntitySchemaManager);
			}
		}

		/// <summary>
		/// Делегат кэша со схемамми таблиц с записями прав пользователей на записи: для одной сущности может быть несколько таблиц с записями прав.
		/// </summary>
		private Dictionary<string, Entities.EntitySchema> _recordRightsEntitySchemas;
		/// <summary>
		/// The dictionary is the one held by AppConnection, so engines on the same application
		/// connection see the same rights schemas. GetRecordRightsSchema locks its SyncRoot while
		/// checking and adding.
		/// </summary>
		private Dictionary<string, Entities.EntitySchema> RecordRightsEntitySchemas {
			get {
				return _recordRightsEntitySchemas ?? (_recordRightsEntitySchemas = UserConnection.AppConnection.RecordRightsEntitySchemas);
			}
		}
		/// <summary>
		/// Backing field for the map filled by GetEntitySchemaNameAdministratedByRecords.
		/// ClearRightsCache empties it.
		/// </summary>
		private Dictionary<string, string> _realRecordRightSchemaNames;

		/// <summary>
		/// Кэш схем Name которых не совпадает с RealName
		/// </summary>
		private Dictionary<string, string> RealRecordRightSchemaNames {
			// Keyed by the schema name that was looked up. The value is that name, or the parent
			// schema name for a one-to-one parent association.
			get {
				return _realRecordRightSchemaNames ?? (_realRecordRightSchemaNames = new Dictionary<string, string>());
			}
		}
		
		/// <summary>
		/// Id of the current user, set by SetCurrentUserInfo and Guid.Empty until then.
		/// Current-user queries bind it as a parameter, and the private GetUserAdminUnitCollection
		/// returns an empty collection while it is empty.
		/// </summary>
		private Guid _currentUserId;
		/// <summary>
		/// Application-cache store for other users' column rights, keyed by user id string.
		/// Initialize creates it as a proxy that adds its own key prefix.
		/// </summary>
		private ICacheStore _loadedColumnRightLevels;
		private ICacheStore LoadedColumnRightLevels {
			get {
				// Wraps the store in local caching on every read, under the same group name that
				// ClearColumnRightsCache expires.
				return CacheStoreUtilities.WithLocalCaching(_loadedColumnRightLevels, "LoadedColumnRightLevels");
			}
		}
		/// <summary>
		/// Application-cache store for other users' operation rights, keyed by user id string and
		/// created in Initialize with its own prefix.
		/// </summary>
		private ICacheStore _loadedOperationRightLevels;
		private ICacheStore LoadedOperationRightLevels {
			get {
				// Wraps the store in local caching under the group name that
				// ClearOperationRightsCache expires.
				return CacheStoreUtilities.WithLocalCaching(_loadedOperationRightLevels, "LoadedOperationRightLevels");
			}
		}
		/// <summary>
		/// Backing field of TypeConverter, filled from the connection on first read.
		/// </summary>
		private DBTypeConverter _typeConverter;
		#endregion

		#region Properties: Protected

		/// <summary>
		/// Загруженные права на колонки объекта для текущего пользователя.
		/// Ключ - индекс в формате "SchemaName.ColumnUId". Используются ВЕРХНИЕ символы!
		/// </summary>
		private Dictionary<string, Configuration.EntitySchemaColumnRightLevel> CurrentUserLoadedColumnRightLevels {
			// Session item, also cached for the request, mapping "Schema.COLUMNUID" keys to
			// levels. It is null until the first current-user column check loads it and again
			// after ClearColumnRightsCache.
			get {
				return UserConnectionUtilities.GetSessionCacheItemWithRequestDataCaching<Dictionary<string, Configuration.EntitySchemaColumnRightLevel>>(UserConnection,
					"CurrentUserLoadedColumnRightLevels");
			}
			// ClearColumnRightsCache drops the item by assigning null here.
			set {
				UserConnectionUtilities.SetSessionCacheItemWithRequestDataCaching(UserConnection,
					"CurrentUserLoadedColumnRightLevels", value);
			}
		}

		/// <summary>
		/// Администрируемые операции текущего пользователя.
		/// Ключ - код операции. Используются нижние регистры.
		/// </summary>
		private Dictionary<string, bool> CurrentUserAdministratedOperations {
			// Map from operation code to whether the current user may run that operation.
			// InitializeCurrentUserAdministratedOperations fills the whole map at once, and
			// ClearUserAdministratedOperationsCache nulls it.
			get {
				return UserConnectionUtilities.GetSessionCacheItemWithRequestDataCaching<Dictionary<string, bool>>(UserConnection,
					"CurrentUserAdministratedOperations");
			}
			set {
				UserConnectionUtilities.SetSessionCacheItemWithRequestDataCaching(UserConnection,
					"CurrentUserAdministratedOperations", value);
			}
		}

		/// <summary>
		/// Коллекция идентификаторов организационных структур текущего пользователя.
		/// Ключ - идентификатор текущего пользователя для сброса кеша при смене пользователя. Используются нижние регистры.
		/// </summary>
		private Dictionary<Guid, Collection<Guid>> CurrentUserAdminUnitCollection {
			// The current user's collection and the collections of other users looked up in this
			// session share this dictionary, each under its own user id.
			get {
				return UserConnectionUtilities.GetSessionCacheItemWithRequestDataCaching<Dictionary<Guid, Collection<Guid>>>(UserConnection, 
					"CurrentUserAdminUnitCollection");
			}
			set {
				UserConnectionUtilities.SetSessionCacheItemWithRequestDataCaching(UserConnection, 
					"CurrentUserAdminUnitCollection", value);
			}
		}
		
		/// <summary>
		/// Коллекция идентификаторов организационных структур текущего пользователя без записей из таблицы SysUserInRole.
		/// Ключ - идентификатор текущего пользователя для сброса кеша при смене пользователя. Используются нижние регистры.
		/// </summary>
		private Dictionary<Guid, Collection<Guid>> CurrentUserAdminUnitWithoutUserTypesCollection {
			// Filled only by GetUserAdminUnitWithoutUserTypesCollection, under the current user's
			// id, through the shared private loader.
			get {
				return UserConnectionUtilities.GetSessionCacheItemWithRequestDataCaching<Dictionary<Guid, Collection<Guid>>>(UserConnection, 
					"CurrentUserAdminUnitWithoutUserTypesCollection");
			}
			set {
				UserConnectionUtilities.SetSessionCacheItemWithRequestDataCaching(UserConnection,
					"CurrentUserAdminUnitWithoutUserTypesCollection", value);
			}
		}		

		/// <summary>
		/// Загруженные права текущего пользователя на операции над объектами.
		/// Ключ - имя объекта. Используются нижние регистры.
		/// </summary>
		private Dictionary<string, SchemaOperationRightLevels> CurrentUserLoadedOperationRightLevels {
			// Per-schema operation rights of the current user after the Can*Everything operations
			// are OR-ed in but before license masking. GetEntitySchemaOperationsRightLevel applies
			// license masking on every read.
			get {
				return UserConnectionUtilities.GetSessionCacheItemWithRequestDataCaching<Dictionary<string, SchemaOperationRightLevels>>(UserConnection,
					"CurrentUserLoadedOperationRightLevels");
			}
			set {
				UserConnectionUtilities.SetSessionCacheItemWithRequestDataCaching(UserConnection,
					"CurrentUserLoadedOperationRightLevels", value);
			}
		}
		
		/// <summary>
		/// Делегат конвертора параметров запроса в параметры БД.
		/// </summary>
		protected DBTypeConverter TypeConverter {
			// Converter taken from the connection on first read and kept for the lifetime of the
			// engine.
			get {
				return _typeConverter ?? (_typeConverter = UserConnection.DBTypeConverter);
			}
		}

		/// <summary>
		/// Делегат идентификатора текущего пользователя.
		/// </summary>
		protected Guid CurrentUserId {
			// Read-only view of the id set by SetCurrentUserInfo, for derived engines.
			get {
				return _currentUserId;
			}
		}

		/// <summary>
		/// Делегат имени индекса "RecordSource" для записей прав администрируемых записями.
		/// </summary>
		protected virtual string RecordSourceIndexName {
			// Name for the index over Record, SysAdminUnit, Operation and RightLevel that
			// GetRecordRightsSchema adds. It is null in this class, and derived engines can supply
			// a name.
			get {
				return null;
			}
		}

		/// <summary>
		/// Делегат имени индекса "RecordSysAdminUnitOperationRightLevel" для записей прав администрируемых записями.
		/// </summary>
		protected virtual string RecordSysAdminUnitOperationRightLevelIndexName {
			// Name for the index over Record and Source that GetRecordRightsSchema adds. It is
			// null in this class.
			get {
				return null;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Shared buffer for cache keys such as "Schema.Column". Each use resets Length to 0 first,
		/// and the text must be taken with ToString before another use reuses the buffer.
		/// </summary>
		private readonly StringBuilder _sb = new StringBuilder();


		#region Property: UserConnection

		/// <summary>
		/// Set only by Initialize. Every query and cache access goes through it, so nothing works
		/// before Initialize.
		/// </summary>
		private UserConnection _userConnection;
		public virtual UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}
		#endregion

		#region Property: RecordRightSource

		private EntitySchemaRecordRightSource _recordRightSource;

		/// <summary>
		/// Ids of the Author, Default, Manual and Owner rows of SysEntitySchemaRecRightSource, read
		/// once per engine. Record rights rows store these ids in SourceId, and several queries
		/// filter by the Owner id.
		/// </summary>
		public EntitySchemaRecordRightSource RecordRightSource {
			get {
				return _recordRightSource ?? (_recordRightSource = GetRecordRightSource());
			}
		}
		#endregion

		#endregion

		#region Methods: Private

		/// <summary>
		/// Rights used for a schema administrated by operations when the current user has no
		/// operation row for it: only what the Can*Everything admin operations grant. Example: a
		/// user allowed CanSelectEverything and CanDeleteEverything gets CanRead | CanDelete. For
		/// false it returns None, and both callers pass true.
		/// </summary>
		private SchemaOperationRightLevels GetDefOperationRightLevel(bool isEntitySchemaAdministratedByOperations) {
			SchemaOperationRightLevels result = SchemaOperationRightLevels.None;
			if(isEntitySchemaAdministratedByOperations) {
				if(GetCanExecuteOperation("CanSelectEverything")) {
					result |= SchemaOperationRightLevels.CanRead;
				}
				if(GetCanExecuteOperation("CanInsertEverything")) {
					result |= SchemaOperationRightLevels.CanAppend;
				}
				if(GetCanExecuteOperation("CanUpdateEverything")) {
					result |= SchemaOperationRightLevels.CanEdit;
				}
				if(GetCanExecuteOperation("CanDeleteEverything")) {
					result |= SchemaOperationRightLevels.CanDelete;
				}
			}
			return result;
		}





		/// <summary>
		/// Cache key for the current user's column rights: the schema name, a dot, and the column
		/// UId as 32 uppercase hex digits without hyphens (the "N" format). It writes into the
		/// shared _sb buffer.
		/// </summary>
		private string GetEntitySchemaColumnRightIndexName(string schemaName, Guid columnUId) {
			_sb.Length = 0;
			_sb.Append(schemaName);
			_sb.Append(".");
			_sb.Append(columnUId.ToString("N").ToUpper());
			return _sb.ToString();
		}

		/// <summary>
		/// Starting point for the current user's column rights. Every column whose usage type is
		/// not None, in every schema administrated by columns, is set to CanEdit under the key from
		/// GetEntitySchemaColumnRightIndexName. It reads each manager item's Instance, so building
		/// this touches every such schema.
		/// </summary>
		private Dictionary<string, EntitySchemaColumnRightLevel> GetCachedColumnRights() {
			var result = new Dictionary<string, EntitySchemaColumnRightLevel>();
			foreach (var schemaManagerItem in UserConnection.EntitySchemaManager.GetItems()) {
				if (!GetIsEntitySchemaAdministratedByColumns(schemaManagerItem.Name)) {
					continue;
				}
				var schema = schemaManagerItem.Instance;
				foreach (var column in schema.Columns) {
					if (column.UsageType == EntitySchemaColumnUsageType.None) {
						continue;
					}
					var index = GetEntitySchemaColumnRightIndexName(schema.Name, column.UId);
					result[index] = EntitySchemaColumnRightLevel.CanEdit;
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the current user's column rights. It seeds the result with GetCachedColumnRights,
		/// then reads SysEntitySchemaColumnRight rows that belong to the user's roles and sit at
		/// the lowest Position among such rows for the same schema and column. Each kept level is
		/// then raised by the Can*Everything operations.
		/// </summary>
		private Dictionary<string, EntitySchemaColumnRightLevel> GetEntitySchemaColumnsRightLevels() {
			var result = GetCachedColumnRights();
			Select select = new Select(UserConnection)
				.Column("SubjectSchemaUId")
				.Column("SubjectColumnUId")
				.Column("RightLevel")
				.From("SysEntitySchemaColumnRight")
				.Where()
					.Exists(new Select(UserConnection)
							.Column(Column.Const(1))
							.From("SysAdminUnitInRole")
							.Where("SysAdminUnitInRole", "SysAdminUnitId")
							.IsEqual(Column.Parameter(_currentUserId))
							.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
							.IsEqual("SysEntitySchemaColumnRight", "SysAdminUnitId"))
						.And("Position")
						.IsEqual(new Select(UserConnection)
								.Column(Func.Min("MinRightPosition", "Position"))
								.From("SysEntitySchemaColumnRight")
								.As("MinRightPosition")
								.Where()
							.Exists(new Select(UserConnection)
									.Column(Column.Const(1))
									.From("SysAdminUnitInRole")
									.Where("SysAdminUnitInRole", "SysAdminUnitId")
									.IsEqual(Column.Parameter(_currentUserId))
									.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
									.IsEqual("MinRightPosition", "SysAdminUnitId"))
						.And("MinRightPosition", "SubjectSchemaUId")
						.IsEqual("SysEntitySchemaColumnRight", "SubjectSchemaUId")
						.And("MinRightPosition", "SubjectColumnUId")
						.IsEqual("SysEntitySchemaColumnRight", "SubjectColumnUId")) as Select;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						var schemaUId = reader.GetColumnValue<Guid>("SubjectSchemaUId");
						var schemaName = FindEntitySchemaNameByUId(schemaUId);
						// Rights of a schema UId that neither manager knows are skipped.
						if (schemaName.IsNullOrEmpty()) {
							continue;
						}
						var columnUid = reader.GetColumnValue<Guid>("SubjectColumnUId");
						var indexName = GetEntitySchemaColumnRightIndexName(schemaName, columnUid);
						// A key already in the result, whether from the seed or from an earlier
						// row, keeps its value.
						if (result.ContainsKey(indexName)) {
							continue;
						}
						var rightLevel = reader.GetColumnValue<EntitySchemaColumnRightLevel>("RightLevel");
						rightLevel = ApplyEverythingEntitySchemaColumnRightLevel(rightLevel);
						result[indexName] = rightLevel;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает признак, что пользователю разрешена указанная операция.
		/// </summary>
		/// <param name="code">Код операции.</param>
		/// <param name="adminUnitId">Идентификатор организационной структуры.</param>
		/// <returns>Возвращает признак, что пользователю разрешена указанная операция.</returns>
		private bool GetCanExecuteOperationInternal(string code, Guid adminUnitId) {
			Select select = GetAdministratedOperationSelect(code, adminUnitId);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					// No row means no SysAdminOperation has this code at all. That is raised as an
					// error rather than treated as a denial.
					if (!reader.Read()) {
						throw new System.Security.SecurityException(string.Format(
							new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.Admin.OperationNotFound"), code));
					}
					// CanExecute is NULL when none of the unit's roles has a grantee row for the
					// operation, and that case counts as not allowed.
					return reader["CanExecute"] != System.DBNull.Value && UserConnection.DBTypeConverter.DBValueToBool(reader["CanExecute"]);
				}
			}
		}

		/// <summary>
		/// Возвращает выборку для операции.
		/// </summary>
		/// <param name="code">Код операции.</param>
		/// <param name="adminUnitId">Идентификатор организационной структуры.</param>
		private Select GetAdministratedOperationSelect(string code, Guid adminUnitId) {
			// Returns one row per SysAdminOperation with the code. Its only column is a correlated
			// subquery that returns CanExecute from the grantee row whose unit is one of
			// adminUnitId's roles and whose Position is the lowest among such rows. Example: a
			// user in role A (Position 2, allowed) and role B (Position 1, denied) gets B's value,
			// false.
			return new Select(UserConnection)
				.Column(new Select(UserConnection)
					.Column("Grantee", "CanExecute")
					.From("SysAdminOperationGrantee").As("Grantee")
					.Where("SysAdminOperation", "Id")
					.IsEqual("Grantee", "SysAdminOperationId")
					.And()
					.Exists(new Select(UserConnection)
						.Column(Column.Const(1))
						.From("SysAdminUnitInRole")
						.Where("SysAdminUnitInRole", "SysAdminUnitId")
						.IsEqual(Column.Parameter(adminUnitId))
						.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
						.IsEqual("Grantee", "SysAdminUnitId"))
					.And("Grantee", "Position")
					.IsEqual(new Select(UserConnection)
						.Column(Func.Min("MinRightPosition", "Position"))
						.From("SysAdminOperationGrantee").As("MinRightPosition")
						.Where("SysAdminOperation", "Id")
						.IsEqual("MinRightPosition", "SysAdminOperationId")
						.And()
						.Exists(new Select(UserConnection)
							.Column(Column.Const(1))
							.From("SysAdminUnitInRole")
							.Where("SysAdminUnitInRole", "SysAdminUnitId")
							.IsEqual(Column.Parameter(adminUnitId))
							.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
							.IsEqual("MinRightPosition", "SysAdminUnitId")))).As("CanExecute")
				.From("SysAdminOperation")
				.Where("SysAdminOperation", "Code")
				.IsEqual(Column.Parameter(code)) as Select;
		}

		/// <summary>
		/// Возвращает идентификатор записи о правах на уровне объекта текущего пользователя на указанного пользователя.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор пользователя,
		/// для которого устанавливаются права на уровне объекта.</param>
		/// <param name="schemaUId">Идентификатор объекта прав на уровне объекта.</param>
		/// <param name="operationsRightSchemaName">Имя объекта бизнес-данных, в котором хранится информация
		/// о правах на уровне объекта.</param>
		private Guid GetOperationsRightLevelRecordId(Guid adminUnitId, Guid schemaUId, string operationsRightSchemaName) {
			Select select = new Select(UserConnection)
				.Column("Id")
				.From(operationsRightSchemaName)
				.Where("SubjectSchemaUId")
				.IsEqual(Column.Parameter(schemaUId))
				.And("SysAdminUnitId")
				.IsEqual(Column.Parameter(adminUnitId)) as Select;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					// Only the first row is read. Guid.Empty tells both Set*Internal callers to
					// insert instead of update.
					if (reader.Read()) {
						return reader.GetColumnValue<Guid>("Id");
					}
				}
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Возвращает идентификатор записи о правах на объект текущего пользователя
		/// на операции над указанной записью для указанного пользователя, не учитывая, что является владельцем записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор организационной структуры.</param>
		/// <param name="recordRightsSchemaName">Имя объекта с информацией о записях прав на записи.</param>
		/// <param name="administratedRecordId">Идентификатор записи.</param>
		/// <param name="operation">Операция над записью.</param>
		private Guid GetEntitySchemaRecordRightLevelRecordIdWithOwnerIgnoring(Guid adminUnitId,
				string recordRightsSchemaName, Guid administratedRecordId, EntitySchemaRecordRightOperation operation) {
			// Built once, with the first rights table seen and placeholder parameters. Rows whose
			// SourceId equals the Owner source are excluded and rows with NULL SourceId are kept,
			// so an owner-derived row is never returned here. The owner id is fixed when the
			// select is built.
			if (_recordRightLevelRecordIdSelect == null){
			_recordRightLevelRecordIdSelect = new Select(UserConnection)
						.Column("Id")
						.From(recordRightsSchemaName)
						.Where("RecordId")
						.IsEqual(new QueryParameter("RecordId", null))
						.And("SysAdminUnitId")
						.IsEqual(new QueryParameter("SysAdminUnitId", null))
						.And("Operation")
						.IsEqual(new QueryParameter("Operation", null))
						.And()
						.OpenBlock("SourceId")
						.IsNull()
						.Or("SourceId")
						.IsNotEqual(Column.Parameter(RecordRightSource.Owner, "OwnerSourceId"))
						.CloseBlock() as Select;
				_recordRightLevelRecordIdSelect.InitializeParameters();
			}
			// Repoint the cached select at this call's rights table, since one engine may serve
			// several record-administrated schemas.
			_recordRightLevelRecordIdSelect.From(recordRightsSchemaName);
			_recordRightLevelRecordIdSelect.Parameters.GetByName("RecordId").Value = administratedRecordId;
			_recordRightLevelRecordIdSelect.Parameters.GetByName("SysAdminUnitId").Value = adminUnitId;
			_recordRightLevelRecordIdSelect.Parameters.GetByName("Operation").Value = operation;
			// Returns the Id of the matching row. Callers treat Guid.Empty as no row and go on to
			// insert.
			return _recordRightLevelRecordIdSelect.ExecuteScalar<Guid>();
		}
		/// <summary>
		/// Position is bound as the constant 0. Where deny rights are used, the caller runs
		/// tsp_SetRecordPosition for the new row afterwards. SourceId is declared with the Guid
		/// data type, and callers set it to a source id or to null.
		/// </summary>
		private Insert GetRecordRightInsert(string recordRightsSchemaName) {
			if (_recordRightInsert == null) {
				_recordRightInsert = new Insert(UserConnection)
						.Into(recordRightsSchemaName)
						.Set("Id", new QueryParameter("Id", null))
						.Set("RecordId", new QueryParameter("RecordId", null))
						.Set("SysAdminUnitId", new QueryParameter("SysAdminUnitId", null))
						.Set("Operation", new QueryParameter("Operation", null))
						.Set("RightLevel", new QueryParameter("RightLevel", null))
						.Set("Position", Column.Parameter(0))
						.Set("CreatedById", new QueryParameter("CreatedById", null))
						.Set("ModifiedById", new QueryParameter("ModifiedById", null))
						.Set("SourceId", new QueryParameter("SourceId", null, UserConnection.DataValueTypeManager.GetInstanceByName("Guid")));
				_recordRightInsert.InitializeParameters();
			}
			// Retarget the shared insert at this call's rights table before returning it.
			_recordRightInsert.Into(recordRightsSchemaName);
			return _recordRightInsert;
		}

		/// <summary>
		/// Reads every SysEntitySchemaRecRightSource row and keeps the Id of those coded Author,
		/// Default, Manual and Owner, ignoring other codes. Each matched row adds 1 to counter.
		/// Unless counter is exactly 4, it throws ArgumentNullOrEmptyException naming the sources
		/// whose id stayed empty.
		/// </summary>
		private EntitySchemaRecordRightSource GetRecordRightSource() {
			var select = new Select(UserConnection)
					.Column("Id")
					.Column("Code")
					.From("SysEntitySchemaRecRightSource");
			var result = new EntitySchemaRecordRightSource();
			int counter = 0;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						switch (reader.GetString(reader.GetOrdinal("Code"))) {
							case "Author": {
									result.Author = TypeConverter.DBValueToGuid(reader["Id"]);
									counter++;
								} break;
							case "Default": {
									result.Def = TypeConverter.DBValueToGuid(reader["Id"]);
									counter++;
								} break;
							case "Manual": {
									result.Manual = TypeConverter.DBValueToGuid(reader["Id"]);
									counter++;
								} break;
							case "Owner": {
									result.Owner = TypeConverter.DBValueToGuid(reader["Id"]);
									counter++;
								} break;
						}
					}
				}
			}
			// Builds a comma-separated list of missing codes, such as "Default, Owner". A list
			// containing a comma selects the plural message, and a single name selects the
			// singular one.
			if (counter != 4) {
				var missedSources = string.Empty;
				if (result.Author.IsEmpty()) {
					missedSources += "Author";
				}
				if (result.Def.IsEmpty()) {
					if (missedSources.Length > 0) {
						missedSources += ", ";
					}
					missedSources += "Default";
				}
				if (result.Manual.IsEmpty()) {
					if (missedSources.Length > 0) {
						missedSources += ", ";
					}
					missedSources += "Manual";
				}
				if (result.Owner.IsEmpty()) {
					if (missedSources.Length > 0) {
						missedSources += ", ";
					}
					missedSources += "Owner";
				}
				if (missedSources.Contains(",")) {
					throw new ArgumentNullOrEmptyException(string.Format(
						new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.RecordRightSource.RecordRightSourcesNotFound"), missedSources));
				} else {
					throw new ArgumentNullOrEmptyException(string.Format(
						new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.RecordRightSource.RecordRightSourceNotFound"), missedSources));
				}
			}
			return result;
		}

		/// <summary>
		/// Raises a column right for the given user. CanUpdateEverything lifts any lower level to
		/// CanEdit; otherwise CanSelectEverything lifts it to at least CanRead, and a level already
		/// higher is kept. This relies on the numeric order of EntitySchemaColumnRightLevel.
		/// Example: Deny with only CanSelectEverything becomes CanRead. Each check is a database
		/// query.
		/// </summary>
		private EntitySchemaColumnRightLevel ApplyEverythingEntitySchemaColumnRightLevel(
				Configuration.EntitySchemaColumnRightLevel result, Guid userId) {
			if (GetCanExecuteOperation("CanUpdateEverything", userId)) {
				if (result < EntitySchemaColumnRightLevel.CanEdit) {
					result = EntitySchemaColumnRightLevel.CanEdit;
				}
			} else if (GetCanExecuteOperation("CanSelectEverything", userId)) {
				if (result < EntitySchemaColumnRightLevel.CanRead) {
					result = EntitySchemaColumnRightLevel.CanRead;
				}
			}
			return result;
		}
		/// <summary>
		/// Same raise for the current user, answered from the cached admin operation map instead of
		/// a query per call.
		/// </summary>
		private EntitySchemaColumnRightLevel ApplyEverythingEntitySchemaColumnRightLevel(EntitySchemaColumnRightLevel result) {
			if (GetCanExecuteOperation("CanUpdateEverything")) {
				if (result < EntitySchemaColumnRightLevel.CanEdit) {
					result = EntitySchemaColumnRightLevel.CanEdit;
				}
			} else if (GetCanExecuteOperation("CanSelectEverything")) {
				if (result < EntitySchemaColumnRightLevel.CanRead) {
					result = EntitySchemaColumnRightLevel.CanRead;
				}
			}
			return result;
		}

		/// <summary>
		/// True only for a Read request on a schema listed in the configured ignore-select map,
		/// when the map lists no columns for it or none of the query's columns appear in that list.
		/// Example: the map holds Account with [Owner]; reading Name and Code gives true, while
		/// reading Name and Owner gives false. Any other operation gives false.
		/// </summary>
		private bool IsIgnoreSelectAdministratedByRecordsRights(RecordsByRightOptions options) {
			var isOperationSelect = options.Operation == EntitySchemaRecordRightOperation.Read;
			var ignoreSelectRightsSchemaNames =
					UserConnectionUtilities.GetIgnoreSelectRightsSchemaNames(UserConnection);
			var hasIgnoreSelectRightsSchemaNames = !ignoreSelectRightsSchemaNames.IsNullOrEmpty();
			var isIgnoreSelectingSchemaName = hasIgnoreSelectRightsSchemaNames &&
							ignoreSelectRightsSchemaNames.ContainsKey(options.EntitySchemaName);
			if (isOperationSelect && hasIgnoreSelectRightsSchemaNames && isIgnoreSelectingSchemaName) {
				var administratedColumnNames = ignoreSelectRightsSchemaNames[options.EntitySchemaName];
				var queryColumnNames = options.QueryColumnNames;
				if (administratedColumnNames.IsNullOrEmpty() || !queryColumnNames.Any(x =>
					administratedColumnNames.Any(y => y == x))) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps a schema to the schema whose record rights apply: the direct parent for a
		/// one-to-one parent association, otherwise the schema itself. Results are cached in
		/// RealRecordRightSchemaNames, and an unknown name is returned unchanged and not cached.
		/// The system manager is searched before the entity manager. Only one parent level is
		/// followed here, while GetAdministratedByRecordsSchema walks to the root.
		/// </summary>
		private string GetEntitySchemaNameAdministratedByRecords(string schemaName) {
			if (RealRecordRightSchemaNames.ContainsKey(schemaName)) {
				return RealRecordRightSchemaNames[schemaName];
			}
			var managerItem = UserConnection.SystemEntitySchemaManager.FindItemByName(schemaName)
				?? UserConnection.EntitySchemaManager.FindItemByName(schemaName);
			if (managerItem == null) {
				return schemaName;
			}
			var schema = managerItem.ForceGetInstance();
			var isExists = schema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation;
			if (isExists) {
				RealRecordRightSchemaNames.Add(schema.Name, schema.ParentSchema.Name);
				return schema.ParentSchema.Name;
			}
			RealRecordRightSchemaNames.Add(schema.Name, schema.Name);
			return schema.Name;
		}

		#region Methods-Records-Rights Update

		/// <summary>
		/// Обновляет права пользователя на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="recordId">Идентификатор записи.</param>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="rightLevel">Уровень прав</param>
		private void ExecuteUpdateRecordDefRights(Guid recordId, EntitySchemaRecordRightOperation operation,
				EntitySchemaRecordRightLevel rightLevel) {
			// Updates one default rights row by Id, setting Operation and RightLevel. ModifiedOn
			// is stamped with this process's local DateTime.Now and ModifiedById with the current
			// user id.
			Update update = new Update(UserConnection, "SysEntitySchemaRecordDefRight")
					.Set("ModifiedOn", Column.Parameter(DateTime.Now, "DateTime"))
					.Set("ModifiedById", Column.Parameter(_currentUserId))
					.Set("Operation", Column.Parameter(operation))
					.Set("RightLevel", Column.Parameter(rightLevel))
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Update;
			update.InitializeParameters();
			update.Execute();
		}

		/// <summary>
		/// Completes and runs the cached RecordRightUpdate. The caller must already have read
		/// RecordRightUpdate, which builds _recordRightUpdate, and set its Source, RecordId and
		/// SourceId. ModifiedById is the current user's contact id, and ModifiedOn comes from the
		/// user's GetCurrentDateTime.
		/// </summary>
		private void ExecuteUpdateEntitySchemaRecordRightLevel(EntitySchemaRecordRightOperation operation,
			EntitySchemaRecordRightLevel rightLevel) {
			_recordRightUpdate.Parameters.GetByName("Operation").Value = operation;
			_recordRightUpdate.Parameters.GetByName("RightLevel").Value = rightLevel;
			_recordRightUpdate.Parameters.GetByName("ModifiedById").Value = UserConnection.CurrentUser.ContactId;
			_recordRightUpdate.Parameters.GetByName("ModifiedOn").Value = UserConnection.CurrentUser.GetCurrentDateTime();
			_recordRightUpdate.Execute();
		}

		/// <summary>
		/// Inserts one record rights row under a newly generated Id. When deny rights are used, it
		/// also calls tsp_SetRecordPosition for that Id with RecordId and Operation as grouping
		/// columns. Both steps run in one transaction that is committed only after both succeed, so
		/// a failed position call leaves no committed row. Returns the new Id.
		/// </summary>
		private Guid ExecuteInsertEntitySchemaRecordRightLevel(EntitySchemaRecordRightOperation operation,
			EntitySchemaRecordRightLevel rightLevel, Insert recordRightsInsert, string recordRightsSchemaName, bool useDenyRecordRights) {
			Guid result = Guid.NewGuid();
			StoredProcedure setRecordPositionProcedure = null;
			if (useDenyRecordRights) {
				setRecordPositionProcedure = new StoredProcedure(UserConnection, "tsp_SetRecordPosition")
						.WithParameter("TableName", recordRightsSchemaName)
						.WithParameter("PrimaryColumnName", "Id")
						.WithParameter("PrimaryColumnValue", result)
						.WithParameter("GrouppingColumnNames", "RecordId, Operation")
						.WithParameter("Position", 0) as StoredProcedure;
				// The stored procedure is resolved in the database engine's system package.
				setRecordPositionProcedure.PackageName = UserConnection.DBEngine.SystemPackageName;
			}
			recordRightsInsert.Parameters.GetByName("Id").Value = result;
			recordRightsInsert.Parameters.GetByName("Operation").Value = operation;
			recordRightsInsert.Parameters.GetByName("RightLevel").Value = rightLevel;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				recordRightsInsert.Execute(dbExecutor);
				if (setRecordPositionProcedure != null) {
					setRecordPositionProcedure.Execute(dbExecutor);
				}
				dbExecutor.CommitTransaction();
			}
			return result;
		}

		/// <summary>
		/// Same pattern for SysEntitySchemaRecordDefRight, with SubjectSchemaUId and
		/// GranteeSysAdminUnitId as grouping columns. The insert is reused across calls and only
		/// Id, Operation and RightLevel are replaced, so the caller sets the remaining values once.
		/// Each call commits on its own, so writing Read, Edit and Delete takes three transactions.
		/// </summary>
		private Guid ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation operation,
				EntitySchemaRecordRightLevel rightLevel, Insert recordRightsInsert, bool useDenyRecordRights = true) {
			Guid result = Guid.NewGuid();
			StoredProcedure setRecordPositionProcedure = null;
			if (useDenyRecordRights) {
				setRecordPositionProcedure = new StoredProcedure(UserConnection, "tsp_SetRecordPosition")
						.WithParameter("TableName", "SysEntitySchemaRecordDefRight")
						.WithParameter("PrimaryColumnName", "Id")
						.WithParameter("PrimaryColumnValue", result)
						.WithParameter("GrouppingColumnNames", "SubjectSchemaUId, GranteeSysAdminUnitId")
						.WithParameter("Position", 0) as StoredProcedure;
				setRecordPositionProcedure.PackageName = UserConnection.DBEngine.SystemPackageName;
			}
			recordRightsInsert.Parameters.GetByName("Id").Value = result;
			recordRightsInsert.Parameters.GetByName("Operation").Value = operation;
			recordRightsInsert.Parameters.GetByName("RightLevel").Value = rightLevel;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				recordRightsInsert.Execute(dbExecutor);
				if (setRecordPositionProcedure != null) {
					setRecordPositionProcedure.Execute(dbExecutor);
				}
				dbExecutor.CommitTransaction();
			}
			return result;
		}

		/// <summary>
		/// Runs a prepared insert and, if one is given, a prepared position procedure in one
		/// transaction. The caller has already set the new row id in both.
		/// </summary>
		private void ExecuteSetEntitySchemaRecordOperationRightLevel(Insert recordRightsInsert, StoredProcedure setRecordPositionProcedure) {
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				recordRightsInsert.Execute(dbExecutor);
				if (setRecordPositionProcedure != null) {
					setRecordPositionProcedure.Execute(dbExecutor);
				}
				dbExecutor.CommitTransaction();
			}
		}

		#endregion

		#region GrantRecordRight Checking

		/// <summary>
		/// Lets the change through when the current user may run CanChangeEntitySchemaRecordRight.
		/// Otherwise the user's own rights on the record must include the grant flag of this
		/// operation. Example: rights of CanRead | CanChangeReadRight allow changing Read but throw
		/// SecurityException for Edit. An operation other than Read, Edit or Delete is not checked.
		/// </summary>
		private void CheckCanGrantRecordRight(EntitySchemaRecordRightOperation operation,
			SchemaRecordRightLevels rightLevels, string schemaName) {
			if (GetCanExecuteOperation("CanChangeEntitySchemaRecordRight")) {
				return;
			}
			if (operation == EntitySchemaRecordRightOperation.Read && !rightLevels.HasFlag(SchemaRecordRightLevels.CanChangeReadRight)
					|| operation == EntitySchemaRecordRightOperation.Edit && !rightLevels.HasFlag(SchemaRecordRightLevels.CanChangeEditRight)
					|| operation == EntitySchemaRecordRightOperation.Delete && !rightLevels.HasFlag(SchemaRecordRightLevels.CanChangeDeleteRight)) {
				throw new System.Security.SecurityException(string.Format(
					new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.NoDistributingMoreRightsFor.RecordThanYouHave"), schemaName));
			}
		}

		#endregion

		/// <summary>
		/// Возвращает значение колонки "RecordId" для записи схемы с правами на записи.
		/// </summary>
		/// <param name="recordRightsRecordId">Идентификатор записи в схеме с правами на записи.</param>
		/// <param name="recordRightsSchemaName">Имя схемы с правами на записи.</param>
		private Guid GetRecordIdFromRecordRights(Guid recordRightsRecordId, string recordRightsSchemaName) {
			// Reads RecordId of the rights row with the given Id and converts it through the Guid
			// data value type's load conversion. No row gives Guid.Empty, and if several rows
			// matched, the last one read would win.
			Guid result = Guid.Empty;
			Select select = new Select(UserConnection)
					.Column("RecordId")
					.From(recordRightsSchemaName)
					.Where("Id")
					.IsEqual(new QueryParameter("Id", recordRightsRecordId)) as Select;
			GuidDataValueType typeGUID = UserConnection.AppConnection.AppManagerProvider.GetManager("DataValueTypeManager")
				.GetInstanceByName("Guid") as GuidDataValueType;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						result = (Guid)typeGUID.GetValueForLoad(UserConnection, reader.GetColumnValue("RecordId"));
					}
				}
			}
			return result;
		}

		#region SetOperationRightLevel

		/// <summary>
		/// Writes all four Can* flags of one (schema, unit) row in the given table. The current
		/// user must be allowed the general change operation and all four per-flag operations, even
		/// for flags that stay false. Example: CanRead | CanEdit stores CanRead true, CanAppend
		/// false, CanEdit true and CanDelete false. Returns the row Id, whether it was updated or
		/// newly inserted.
		/// </summary>
		private Guid SetOperationsRightLevelInternal(Guid adminUnitId, Guid schemaUId, SchemaOperationRightLevels rightLevel,
				string operationsRightSchemaName) {
			CheckCanExecuteOperation("CanChangeEntitySchemaOperationRightLevel");
			CheckCanExecuteOperation("CanChangeEntitySchemaReadRightLevel");
			CheckCanExecuteOperation("CanChangeEntitySchemaAppendRightLevel");
			CheckCanExecuteOperation("CanChangeEntitySchemaEditRightLevel");
			CheckCanExecuteOperation("CanChangeEntitySchemaDeleteRightLevel");
			var canRead = rightLevel.HasFlag(SchemaOperationRightLevels.CanRead);
			var canAppend = rightLevel.HasFlag(SchemaOperationRightLevels.CanAppend);
			var canEdit = rightLevel.HasFlag(SchemaOperationRightLevels.CanEdit);
			var canDelete = rightLevel.HasFlag(SchemaOperationRightLevels.CanDelete);
			// An existing row is updated in place; otherwise a row with a new Id is inserted, with
			// the current user as creator and modifier.
			Guid recordId = GetOperationsRightLevelRecordId(adminUnitId, schemaUId, operationsRightSchemaName);
			if (!recordId.Equals(Guid.Empty)) {
				Update update = new Update(UserConnection, operationsRightSchemaName)
					.Set("ModifiedOn", Column.Parameter(DateTime.Now, "DateTime"))
					.Set("ModifiedById", Column.Parameter(_currentUserId))
					.Set("CanRead", Column.Parameter(canRead))
					.Set("CanAppend", Column.Parameter(canAppend))
					.Set("CanEdit", Column.Parameter(canEdit))
					.Set("CanDelete", Column.Parameter(canDelete))
					.Where("Id")
					.IsEqual(Column.Parameter(recordId)) as Update;
				update.Execute();
			} else {
				recordId = Guid.NewGuid();
				var nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
				var currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
				Insert insert = new Insert(UserConnection)
					.Into(operationsRightSchemaName)
					.Set("Id", Column.Parameter(recordId))
					.Set("CreatedOn", nowParameter)
					.Set("CreatedById", currentUserIdParameter)
					.Set("ModifiedOn", nowParameter)
					.Set("ModifiedById", currentUserIdParameter)
					.Set("SubjectSchemaUId", Column.Parameter(schemaUId))
					.Set("SysAdminUnitId", Column.Parameter(adminUnitId))
					.Set("CanRead", Column.Parameter(canRead))
					.Set("CanAppend", Column.Parameter(canAppend))
					.Set("CanEdit", Column.Parameter(canEdit))
					.Set("CanDelete", Column.Parameter(canDelete));
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					insert.Execute(dbExecutor);
				}
			}
			return recordId;
		}

		/// <summary>
		/// Sets only the flags named in operation to isAllowed, and checks the change operation of
		/// each named flag. An existing row keeps its other flags, while a new row gets false for
		/// them. Example: CanRead | CanDelete with true updates just those two columns. An
		/// operation with no flags still touches ModifiedOn and ModifiedById, or inserts an
		/// all-false row.
		/// </summary>
		private Guid SetOperationAllowedInternal(Guid adminUnitId, Guid schemaUId, SchemaOperationRightLevels operation,
				bool isAllowed, string operationsRightSchemaName) {
			CheckCanExecuteOperation("CanChangeEntitySchemaOperationRightLevel");
			// Each flag is tested separately, so a combined value checks and writes several
			// columns in one call.
			var isRead = (SchemaOperationRightLevels.CanRead & operation).Equals(SchemaOperationRightLevels.CanRead);
			var isAppend = (SchemaOperationRightLevels.CanAppend & operation).Equals(SchemaOperationRightLevels.CanAppend);
			var isEdit = (SchemaOperationRightLevels.CanEdit & operation).Equals(SchemaOperationRightLevels.CanEdit);
			var isDelete = (SchemaOperationRightLevels.CanDelete & operation).Equals(SchemaOperationRightLevels.CanDelete);
			if (isRead) {
				CheckCanExecuteOperation("CanChangeEntitySchemaReadRightLevel");
			}
			if (isAppend) {
				CheckCanExecuteOperation("CanChangeEntitySchemaAppendRightLevel");
			}
			if (isEdit) {
				CheckCanExecuteOperation("CanChangeEntitySchemaEditRightLevel");
			}
			if (isDelete) {
				CheckCanExecuteOperation("CanChangeEntitySchemaDeleteRightLevel");
			}

			Guid recordId = GetOperationsRightLevelRecordId(adminUnitId, schemaUId, operationsRightSchemaName);
			if (!recordId.Equals(Guid.Empty)) {
				Update update = new Update(UserConnection, operationsRightSchemaName)
					.Set("ModifiedOn", Column.Parameter(DateTime.Now, "DateTime"))
					.Set("ModifiedById", Column.Parameter(_currentUserId));
				if (isRead) {
					update.Set("CanRead", Column.Parameter(isAllowed));
				}
				if (isAppend) {
					update.Set("CanAppend", Column.Parameter(isAllowed));
				}
				if (isEdit) {
					update.Set("CanEdit", Column.Parameter(isAllowed));
				}
				if (isDelete) {
					update.Set("CanDelete", Column.Parameter(isAllowed));
				}
				update.Where("Id")
					.IsEqual(Column.Parameter(recordId));
				update.Execute();
			} else {
				recordId = Guid.NewGuid();
				var nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
				var currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
				Insert insert = new Insert(UserConnection)
					.Into(operationsRightSchemaName)
					.Set("Id", Column.Parameter(recordId))
					.Set("CreatedOn", nowParameter)
					.Set("CreatedById", currentUserIdParameter)
					.Set("ModifiedOn", nowParameter)
					.Set("ModifiedById", currentUserIdParameter)
					.Set("SubjectSchemaUId", Column.Parameter(schemaUId))
					.Set("SysAdminUnitId", Column.Parameter(adminUnitId))
					.Set("CanRead", Column.Parameter(isRead ? isAllowed : false))
					.Set("CanAppend", Column.Parameter(isAppend ? isAllowed : false))
					.Set("CanEdit", Column.Parameter(isEdit ? isAllowed : false))
					.Set("CanDelete", Column.Parameter(isDelete ? isAllowed : false));
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					insert.Execute(dbExecutor);
				}
			}
			return recordId;
		}

		#endregion

		private bool GetCanSetEntitySchemaPropertyToFalse(Guid schemaUId, string propertyName) {
			var customPackageUId = WorkspaceUtilities.GetCustomPackageUId(UserConnection);
			var schemaManagerItems = UserConnection.EntitySchemaManager.AllItems;
			var maxActualPackagePosition = -1;
			ISchemaManagerItem<EntitySchema> actualSchemaManagerItem = null;
			foreach (var schemaManagerItem in schemaManagerItems) {
				// A manager item that extends another is matched through its ParentUId, so
				// replacements of the schema in other packages count too.
				var schemaUIdToCheck = schemaManagerItem.ExtendParent ? schemaManagerItem.ParentUId : schemaManagerItem.UId;
				var isCurrentSchema = schemaUIdToCheck == schemaUId;
				if (!isCurrentSchema) {
					continue;
				}
				// Items in the custom package are ignored; only package definitions decide.
				var isCustomSchema = schemaManagerItem.PackageUId == customPackageUId;
				if (isCustomSchema) {
					continue;
				}
				// The item with the highest PackagePosition wins, and a tie keeps the item seen
				// first.
				var currentPackagePosition = schemaManagerItem.PackagePosition;
				if (currentPackagePosition > maxActualPackagePosition) {
					actualSchemaManagerItem = schemaManagerItem;
					maxActualPackagePosition = currentPackagePosition;
				}
			}
			// Reaching this point without a match means only custom-package items, or none, exist
			// for the UId.
			if (actualSchemaManagerItem == null) {
				throw new ItemNotFoundException("schemaUId");
			}
			// The property can be cleared only when the winning definition does not set it to
			// true. Example: a definition at position 3 with true and one at position 5 with false
			// gives true.
			return !actualSchemaManagerItem.ExtraProperties.GetValueByName<bool>(propertyName);
		}

		/// <summary>
		/// Выполняет инициализацию запроса, котоырй возвращает сројство присуствия пользователя в группе при входе в SSP портал.
		/// </summary>
		private void InitializeBaseSSPUserGroupSelect() {
			// Organisation units with no parent role and SSP connection type. Readers take only
			// the first row.
			_baseSSPUserGroupSelect = new Select(UserConnection).Column("Id").Column("Name")
					.From("SysAdminUnit")
					.Where("ParentRoleId").IsNull()
					.And("SysAdminUnitTypeValue").IsEqual(Column.Parameter(SysAdminUnitType.Organisation))
					.And("ConnectionType").IsEqual(Column.Parameter(UserType.SSP)) as Select;
		}

		/// <summary>
		/// Reloads the whole code-to-bool map from the database when the map is missing or lacks
		/// the code. Each call with a code that is not in SysAdminOperation therefore queries again
		/// and then throws SecurityException.
		/// </summary>
		private void InitializeCurrentUserAdministratedOperations(string code) {
			if (CurrentUserAdministratedOperations != null && CurrentUserAdministratedOperations.ContainsKey(code)) {
				return;
			}
			CurrentUserAdministratedOperations = GetCurrentUserAdminOperationsFromDB();
			if (!CurrentUserAdministratedOperations.ContainsKey(code)) {
				throw new System.Security.SecurityException(string.Format(
					new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.Admin.OperationNotFound"), code));
			}
		}

		#region Operation Rights Deleting

		/// <summary>
		/// Deletes every operation rights row of the unit for the schema. The public overload that
		/// takes a schema name calls this method and logs afterwards.
		/// </summary>
		private void DeleteEntitySchemaOperationRightLevel(Guid adminUnitId, Guid schemaUId) {
			CheckCanExecuteOperation("CanChangeEntitySchemaOperationRightLevel");
			var delete = new Delete(UserConnection)
					.From(EntitySchemaOperationsRightSchemaName)
					.Where("SysAdminUnitId")
					.IsEqual(Column.Parameter(adminUnitId))
					.And("SubjectSchemaUId")
					.IsEqual(Column.Parameter(schemaUId)) as Delete;
			delete.Execute();
		}

		#endregion

		#region RecordDef Deleting

		/// <summary>
		/// Deletes all default record rights rows for the author, grantee and schema, whatever
		/// their operation.
		/// </summary>
		private void DeleteEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, Guid schemaUId) {
			CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
			Delete delete = new Delete(UserConnection)
					.From("SysEntitySchemaRecordDefRight")
					.Where("AuthorSysAdminUnitId")
					.IsEqual(Column.Parameter(authorId))
					.And("GranteeSysAdminUnitId")
					.IsEqual(Column.Parameter(granteeId))
					.And("SubjectSchemaUId")
					.IsEqual(Column.Parameter(schemaUId)) as Delete;
			delete.Execute();
		}

		#endregion

		/// <summary>
		/// Default rights table name. A name that already starts with "Sys" gets only the suffix.
		/// Examples: SysAdminUnit gives SysAdminUnitRight, and Account gives SysAccountRight.
		/// </summary>
		private string GetRecordRightsSchemaDefName(string sourceSchema) {
			return sourceSchema.StartsWith("Sys") ? sourceSchema + "Right" : "Sys" + sourceSchema + "Right";
		}

		/// <summary>
		/// A RightSchemaName set on the schema overrides the default naming.
		/// </summary>
		private string GetRecordRightsSchemaName(Norlelia.Core.Entities.EntitySchema instance) {
			if (instance.RightSchemaName.IsNotNullOrEmpty()) {
				return instance.RightSchemaName;
			}
			return GetRecordRightsSchemaDefName(instance.Name);
		}

		#region Licences

		/// <summary>
		/// Masks rights with the schema's license rights when the license helper is initialized and
		/// the schema is in its licensed entity list; otherwise the rights are returned unchanged.
		/// Example: CanRead | CanEdit with license rights of CanRead gives CanRead.
		/// </summary>
		private SchemaOperationRightLevels AddlLicRights(string schemaName, SchemaOperationRightLevels securityRights) {
			LicHelper licHelper = UserConnection.LicHelper;
			if (!licHelper.IsInitialized){
				return securityRights;
			}
			if (!licHelper.LicEntities.Contains(schemaName)){
				return securityRights;
			}
			SchemaOperationRightLevels licRights = licHelper.GetSchemaLicRights(schemaName);
			return licRights & securityRights;
		}

		#endregion

		#region AdminOperationGrantee

		/// <summary>
		/// Выполняет инициализацию внутренней хранимой процедуры для дальнейшего расчета позиции.
		/// </summary>
		/// <param name="recordId">Идентификатор записи.</param>
		/// <returns>Возвращает производную от DBStoredProcedure.</returns>
		private StoredProcedure CreateAdminOperationGranteePositionProcedure(Guid recordId) {
			// Position procedure for a new SysAdminOperationGrantee row, grouped by
			// SysAdminOperationId. SetAdminOperationGrantee runs it inside the insert's
			// transaction.
			var procedure = new StoredProcedure(UserConnection, "tsp_SetRecordPosition")
					.WithParameter("TableName", "SysAdminOperationGrantee")
					.WithParameter("PrimaryColumnName", "Id")
					.WithParameter("PrimaryColumnValue", recordId)
					.WithParameter("GrouppingColumnNames", "SysAdminOperationId")
					.WithParameter("Position", 0) as StoredProcedure;
			procedure.PackageName = UserConnection.DBEngine.SystemPackageName;
			return procedure;
		}

		#endregion
		/// <summary>
		/// EXISTS body that ties the current user, through SysAdminUnitInRole, to the
		/// SysAdminUnitId of the given table or alias. Pass the name the outer query uses, such as
		/// "MinRightPosition".
		/// </summary>
		private Select GetSysAdminUnitInRoleSelect(string recordRightsSchemaName) {
			return new Select(UserConnection)
										.Column(Column.Const(1))
										.From("SysAdminUnitInRole")
										.Where("SysAdminUnitInRole", "SysAdminUnitId")
										.IsEqual(Column.Parameter(_currentUserId))
										.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
										.IsEqual(recordRightsSchemaName, "SysAdminUnitId") as Select;
		}

		/// <summary>
		/// Turns one (Operation, RightLevel) pair into flags. Allow adds the plain Can* flag of the
		/// operation, AllowAndGrant adds only its CanChange*Right flag, and any other level or
		/// operation adds nothing. Example: (Edit, AllowAndGrant) gives CanChangeEditRight without
		/// CanEdit.
		/// </summary>
		private SchemaRecordRightLevels GetSchemaRecordRightLevel(int operation, int rightLevel) {
			SchemaRecordRightLevels result = SchemaRecordRightLevels.None;
			switch (operation) {
				case (int)EntitySchemaRecordRightOperation.Read: {
						switch (rightLevel) {
							case (int)EntitySchemaRecordRightLevel.Allow: {
									result |= SchemaRecordRightLevels.CanRead;
								} break;
							case (int)EntitySchemaRecordRightLevel.AllowAndGrant: {
									result |= SchemaRecordRightLevels.CanChangeReadRight;
								} break;
						}
					} break;
				case (int)EntitySchemaRecordRightOperation.Edit: {
						switch (rightLevel) {
							case (int)EntitySchemaRecordRightLevel.Allow: {
									result |= SchemaRecordRightLevels.CanEdit;
								} break;
							case (int)EntitySchemaRecordRightLevel.AllowAndGrant: {
									result |= SchemaRecordRightLevels.CanChangeEditRight;
								} break;
						}
					} break;
				case (int)EntitySchemaRecordRightOperation.Delete: {
						switch (rightLevel) {
							case (int)EntitySchemaRecordRightLevel.Allow: {
									result |= SchemaRecordRightLevels.CanDelete;
								} break;
							case (int)EntitySchemaRecordRightLevel.AllowAndGrant: {
									result |= SchemaRecordRightLevels.CanChangeDeleteRight;
								} break;
						}
					} break;
			}
			return result;
		}

		/// <summary>
		/// Record rights of the current user when deny rights are used. For each operation, only
		/// rows at the lowest Position among the user's roles on this record count, so a Deny row
		/// at that position adds nothing for its operation even if other roles allow it. Flags are
		/// OR-ed, so rows can add to the Can*Everything flags but cannot remove them.
		/// </summary>
		private SchemaRecordRightLevels GetEntitySchemaRecordRightLevelUseDenyRecordRights(string schemaName,
				Guid recordId) {
			string recordRightsSchemaName = GetRecordRightsSchemaName(schemaName);
			QueryParameter recordIdParameter = new QueryParameter("RecordId", recordId);
			Select minAdminUnitInRoleSelect = GetSysAdminUnitInRoleSelect("MinRightPosition");
			Select adminUnitInRoleSelect = GetSysAdminUnitInRoleSelect(recordRightsSchemaName);
			// Correlated subquery: the lowest Position among rows of the same record and operation
			// whose unit is one of the user's roles.
			Select positionSelect = new Select(UserConnection)
					.Column(Func.Min("MinRightPosition", "Position"))
						.From(recordRightsSchemaName).As("MinRightPosition")
							.Where()
								.Exists(minAdminUnitInRoleSelect)
							.And("MinRightPosition", "RecordId")
							.IsEqual(recordIdParameter)
							.And(recordRightsSchemaName, "Operation")
							.IsEqual("MinRightPosition", "Operation") as Select;
			Select levelSelect = new Select(UserConnection)
						.Column("Operation")
						.Column("RightLevel")
						.From(recordRightsSchemaName)
						.Where()
						.Exists(adminUnitInRoleSelect)
						.And("RecordId").IsEqual(recordIdParameter)
						.And("Position").IsEqual(positionSelect) as Select;
			levelSelect.InitializeParameters();
			positionSelect.From(recordRightsSchemaName).As("MinRightPosition");
			levelSelect.From(recordRightsSchemaName);
			SchemaRecordRightLevels result = SchemaRecordRightLevels.None;
			// The Can*Everything operations of the current user add CanRead, CanEdit and CanDelete
			// before any row is read.
			if (GetCanExecuteOperation("CanSelectEverything")) {
				result |= SchemaRecordRightLevels.CanRead;
			}
			if (GetCanExecuteOperation("CanUpdateEverything")) {
				result |= SchemaRecordRightLevels.CanEdit;
			}
			if (GetCanExecuteOperation("CanDeleteEverything")) {
				result |= SchemaRecordRightLevels.CanDelete;
			}
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = levelSelect.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						int operation = reader.GetColumnValue<int>("Operation");
						int rightLevel = reader.GetColumnValue<int>("RightLevel");
						result |= GetSchemaRecordRightLevel(operation, rightLevel);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Without deny rights, every role counts. Rows of the user's roles on this record are
		/// grouped by Operation, and only the highest stored RightLevel of each operation is mapped
		/// to flags. The Can*Everything flags are added first, as in the deny-aware variant.
		/// </summary>
		private SchemaRecordRightLevels GetEntitySchemaRecordRightLevelWithoutDenyRecordRights(string schemaName, Guid recordId) {
			string recordRightsSchemaName = GetRecordRightsSchemaName(schemaName);
			QueryParameter recordIdParameter = new QueryParameter("RecordId", recordId);
			Select adminUnitInRoleSelect = GetSysAdminUnitInRoleSelect(recordRightsSchemaName);
			// MAX over RightLevel per Operation, so one row per operation reaches the mapping.
			Select levelSelect = new Select(UserConnection).Column("Operation")
					.Column(Func.Max("RightLevel")).As("RightLevel")
					.From(recordRightsSchemaName)
					.Where().Exists(adminUnitInRoleSelect)
					.And("RecordId").IsEqual(recordIdParameter)
					.GroupBy("Operation") as Select;
			levelSelect.InitializeParameters();
			levelSelect.From(recordRightsSchemaName);
			SchemaRecordRightLevels result = SchemaRecordRightLevels.None;
			if (GetCanExecuteOperation("CanSelectEverything")) {
				result |= SchemaRecordRightLevels.CanRead;
			}
			if (GetCanExecuteOperation("CanUpdateEverything")) {
				result |= SchemaRecordRightLevels.CanEdit;
			}
			if (GetCanExecuteOperation("CanDeleteEverything")) {
				result |= SchemaRecordRightLevels.CanDelete;
			}
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = levelSelect.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						int operation = reader.GetColumnValue<int>("Operation");
						int rightLevel = reader.GetColumnValue<int>("RightLevel");
						result |= GetSchemaRecordRightLevel(operation, rightLevel);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Shared loader for the current user's unit collections: the cache getter and setter pick
		/// the session item, and the factory picks the query. A miss runs the query, reads its Id
		/// column into a new collection, stores it under the current user id, and writes the whole
		/// dictionary back.
		/// </summary>
		private Collection<Guid> GetUserAdminUnitCollection(Func<Dictionary<Guid, Collection<Guid>>> getUserAdminUnitCollectionFromCache,
			Action<Dictionary<Guid, Collection<Guid>>> setUserAdminUnitCollectionToCache, Func<IDBReadableCommand> getUserAdminUnitDBReadableCommand)
		{
			// With no user set, nothing is queried or cached, and each call returns a new empty
			// collection.
			if (_currentUserId.IsEmpty()) {
				return new Collection<Guid>();
			}
			var cachedUserAdminUnitCollection = getUserAdminUnitCollectionFromCache();
			if (cachedUserAdminUnitCollection == null) {
				cachedUserAdminUnitCollection = new Dictionary<Guid, Collection<Guid>>();
			}
			Collection<Guid> adminUnitCollection;
			if (!cachedUserAdminUnitCollection.TryGetValue(_currentUserId, out adminUnitCollection)) {
				adminUnitCollection = new Collection<Guid>();
				IDBReadableCommand dbCommand = getUserAdminUnitDBReadableCommand();
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = dbCommand.ExecuteReader(dbExecutor)) {
						while (reader.Read()) {
							adminUnitCollection.Add(reader.GetColumnValue<Guid>(("Id")));
						}
					}
				}
				// Add rather than assign: this branch runs only after TryGetValue failed for the
				// same key.
				cachedUserAdminUnitCollection.Add(_currentUserId, adminUnitCollection);
				setUserAdminUnitCollectionToCache(cachedUserAdminUnitCollection);
			}
			return adminUnitCollection;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Возвращает условие запроса с учетом запрещающих прав.
		/// </summary>
		/// <param name="options">Опции получения записей схемы по праву операции Объекта.</param>
		protected abstract QueryCondition GetRecordsByRightConditionUseDenyRecordRights(RecordsByRightOptions options);

		/// <summary>
		/// Возвращает сопоставление операций и их разрешений текущему пользователю.
		/// </summary>
		/// <returns>Сопоставление операций и их разрешений текущему пользователю.</returns>
		protected virtual Dictionary<string, bool> GetCurrentUserAdminOperationsFromDB() {
			// Builds the whole code-to-permission map in one query. minSelect finds, per
			// operation, the lowest Position among grantee rows of the user's roles, and
			// grantSelect takes CanExecute from grantee rows at that Position. A left join to
			// SysAdminOperation keeps every code.
			Select minSelect = new Select(UserConnection)
				.Column("MinPosition", "SysAdminOperationId")
				.Column(Func.Min("MinPosition", "Position")).As("MinPosition")
				.From("SysAdminOperationGrantee").As("MinPosition")
				.InnerJoin("SysAdminUnitInRole").On("SysAdminUnitInRole", "SysAdminUnitRoleId")
					.IsEqual("MinPosition", "SysAdminUnitId")
				.Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(Column.Parameter(_currentUserId))
				.GroupBy("MinPosition", "SysAdminOperationId") as Select;
			Select grantSelect = new Select(UserConnection)
				.Distinct()
				.Column("OperationGrantee", "SysAdminOperationId").Column("OperationGrantee", "CanExecute")
					.From("SysAdminOperationGrantee").As("OperationGrantee")
					.InnerJoin(minSelect).As("MinPosition")
					.On("MinPosition", "SysAdminOperationId").IsEqual("OperationGrantee", "SysAdminOperationId")
						.And("MinPosition", "MinPosition").IsEqual("OperationGrantee", "Position") as Select;
			Select select = new Select(UserConnection)
				.Column("Code")
				.Column("OperationGrantee", "CanExecute")
				.From("SysAdminOperation")
				.LeftOuterJoin(grantSelect).As("OperationGrantee")
				.On("SysAdminOperation", "Id").IsEqual("OperationGrantee", "SysAdminOperationId") as Select;
			Dictionary<string, bool> result = new Dictionary<string, bool>();
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						string code = reader.GetString(0);
						object canExecute = reader[1];
						// A code with no winning grantee row comes back from the left join with
						// NULL and is stored as false. If two rows at the same Position disagree,
						// the value read last is kept.
						if (canExecute == System.DBNull.Value) {
							result[code] = false;
						} else {
							result[code] = UserConnection.DBTypeConverter.DBValueToBool(canExecute);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает идентификатор объекта по его имени.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <returns>Идентификатор объекта.</returns>
		protected virtual Guid GetEntitySchemaUId(string schemaName) {
			// Searches the entity schema manager first, then the system one, and returns
			// Guid.Empty when neither knows the name. Callers pass that value on without a check.
			ISchemaManagerItem<EntitySchema> entitySchemaManagerItem = UserConnection.EntitySchemaManager.FindItemByName(schemaName);
			if (entitySchemaManagerItem == null) {
				entitySchemaManagerItem = UserConnection.SystemEntitySchemaManager.FindItemByName(schemaName);
			}
			if (entitySchemaManagerItem == null) {
				return Guid.Empty;
			}
			return entitySchemaManagerItem.UId;
		}

		/// <summary>
		/// Возвращает идентификатор колонки объекта по его имени.
		/// </summary>
		/// <param name="schemaName">Имя схемы.</param>
		/// <param name="columnValueName">Имя колонки.</param>
		/// <returns>Идентификатор колонки объекта.</returns>
		protected virtual Guid GetEntitySchemaColumnUId(string schemaName, string columnValueName) {
			// Matches the column by column value name, first in the entity schema manager and then
			// in the system manager. ForceGetInstance loads the schema before its columns are
			// read. Returns Guid.Empty when neither manager has the column.
			ISchemaManagerItem<EntitySchema> entitySchemaManagerItem = UserConnection.EntitySchemaManager.FindItemByName(schemaName);
			EntitySchemaColumn entitySchemaColumn = null;
			if (entitySchemaManagerItem != null) {
				entitySchemaManagerItem.ForceGetInstance();
				entitySchemaColumn = entitySchemaManagerItem.Instance.Columns.FindByColumnValueName(columnValueName);
			}
			if (entitySchemaColumn == null) {
				entitySchemaManagerItem = UserConnection.SystemEntitySchemaManager.FindItemByName(schemaName);
				if (entitySchemaManagerItem != null) {
					entitySchemaManagerItem.ForceGetInstance();
					entitySchemaColumn = entitySchemaManagerItem.Instance.Columns.FindByColumnValueName(columnValueName);
				}
			}
			if (entitySchemaColumn == null) {
				return Guid.Empty;
			}
			return entitySchemaColumn.UId;
		}

		/// <summary>
		/// Возвращает имя объекта по его идентификатору.
		/// </summary>
		/// <param name="entitySchemaUId">Идентификатор объекта.</param>
		/// <returns>Имя объекта.</returns>
		protected virtual string FindEntitySchemaNameByUId(Guid entitySchemaUId) {
			// Searches the system manager first, then the entity manager. An unknown UId gives an
			// empty string, which the rights loaders use to skip rows of schemas that no longer
			// exist.
			ISchemaManagerItem<EntitySchema> entitySchemaManagerItem = UserConnection.SystemEntitySchemaManager.FindItemByUId(entitySchemaUId);
			if (entitySchemaManagerItem != null) {
				return entitySchemaManagerItem.Name;
			}
			entitySchemaManagerItem = UserConnection.EntitySchemaManager.FindItemByUId(entitySchemaUId);
			return entitySchemaManagerItem == null ? string.Empty : entitySchemaManagerItem.Name;
		}

		/// <summary>
		/// Возвращает имя схемы по его идентификатору.
		/// </summary>
		/// <param name="schemaUId">Идентификатор схемы.</param>
		/// <returns>Имя схемы.</returns>
		protected virtual string GetEntitySchemaName(Guid schemaUId) {
			// Same search order as FindEntitySchemaNameByUId, but the fallback uses GetItemByUId,
			// so there is no empty-string result for an unknown UId.
			ISchemaManagerItem<EntitySchema> entitySchemaManagerItem = UserConnection.SystemEntitySchemaManager.FindItemByUId(schemaUId);
			if (entitySchemaManagerItem == null) {
				entitySchemaManagerItem = UserConnection.EntitySchemaManager.GetItemByUId(schemaUId);
			}
			return entitySchemaManagerItem.Name;
		}

		/// <summary>
		/// Возвращает имя колонки схемы по его идентификатору.
		/// </summary>
		/// <param name="schemaUId">Идентификатор схемы.</param>
		/// <param name="columnUId">Идентификатор колонки схемы.</param>
		/// <returns>Имя схемы.</returns>
		protected virtual string GetEntitySchemaColumnValueName(Guid schemaUId, Guid columnUId) {
			// Searches the entity manager first, then the system manager, for a column with this
			// UId and returns its value name.
			EntitySchemaColumn entitySchemaColumn = null;
			ISchemaManagerItem<EntitySchema> entitySchemaManagerItem = UserConnection.EntitySchemaManager.FindItemByUId(schemaUId);
			if (entitySchemaManagerItem != null) {
				entitySchemaManagerItem.ForceGetInstance();
				entitySchemaColumn = entitySchemaManagerItem.Instance.Columns.FindByUId(columnUId);
			}
			if (entitySchemaColumn == null) {
				entitySchemaManagerItem = UserConnection.SystemEntitySchemaManager.FindItemByUId(schemaUId);
				if (entitySchemaManagerItem != null) {
					entitySchemaManagerItem.ForceGetInstance();
					entitySchemaColumn = entitySchemaManagerItem.Instance.Columns.FindByUId(columnUId);
				}
			}
			// An unknown column gives columnUId.ToString() in the hyphenated "D" form, so callers
			// always get a non-empty string.
			if (entitySchemaColumn == null) {
				return columnUId.ToString();
			}
			return entitySchemaColumn.ColumnValueName;
		}

		/// <summary>
		/// Возвращает условие запроса без учета прав.
		/// </summary>
		/// <param name="options">Опции получения записей схемы по праву операции Объекта.</param>
		protected virtual QueryCondition GetRecordsByRightConditionWithoutDenyRecordRights(RecordsByRightOptions options) {
			// Builds an EXISTS condition over the rights table. It needs a row for the outer
			// record (RecordId equal to the source alias's primary column), owned by one of the
			// user's roles, with RightLevel at least Allow and the requested Operation.
			var result = new QueryCondition();
			string recordRightsSchemaName = options.RightEntitySchemaName;
			// An empty options.UserId falls back to the current user.
			Guid userId = options.UserId.ValueIsNullOrEmpty() ? _currentUserId : options.UserId;
			Select existsSelect = new Select(UserConnection)
					.Column(Column.Const(1))
					.From("SysAdminUnitInRole")
					.Where("SysAdminUnitInRole", "SysAdminUnitId")
					.IsEqual(new QueryParameter("CurrentUserIdParam", userId))
					.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
					.IsEqual(recordRightsSchemaName, "SysAdminUnitId") as Select;
			// Both subqueries get no-lock hints, since they run inside every filtered select.
			HintsHelper.SpecifyNoLockHints(existsSelect, true);
			var recordSelect = new Select(UserConnection)
					.Column(Column.Const(null))
					.From(recordRightsSchemaName)
					.Where(recordRightsSchemaName, "RecordId")
					.IsEqual(options.EntitySchemaSourceAlias, options.PrimaryColumnName)
					.And()
					.Exists(existsSelect)
					.And(recordRightsSchemaName, "RightLevel")
					.IsGreaterOrEqual(Column.Const((int)EntitySchemaRecordRightLevel.Allow))
					.And(recordRightsSchemaName, "Operation")
					.IsEqual(Column.Const((int)options.Operation)) as Select;
			HintsHelper.SpecifyNoLockHints(recordSelect, true);
			result.Exists(recordSelect);
			return result;
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется записями.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <returns>Признак указания, что администрируется записями.</returns>
		protected bool GetIsEntitySchemaAdministratedByRecordsInternal(string schemaName) {
			// Reads the workspace's list of schema names administrated by records, which the
			// SetEntitySchemaAdministratedByRecords overloads change in place.
			return Workspace.AdministratedByRecordsSchemaNames.Contains(schemaName);
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется записями.
		/// </summary>
		/// <param name="schemaUId">UId объекта.</param>
		/// <returns>Признак указания, что администрируется записями.</returns>
		protected bool GetIsEntitySchemaAdministratedByRecordsInternal(Guid schemaUId) {
			// Checks the UId list, which is kept separately from the name list. The overloads that
			// take only a name or only a UId change just one of the two lists.
			return Workspace.AdministratedByRecordsSchemaUIds.Contains(schemaUId);
		}

		/// <summary>
		/// Возвращает сопоставление объектов к разрешениям на уровне объекта для текущего пользователя.
		/// </summary>
		/// <param name="schemaName">Имя схемы по которой необходимо получить разрешения на уровне объекта.</param>
		/// <returns>Сопоставление объектов.</returns>
		protected virtual Dictionary<string, SchemaOperationRightLevels> GetEntitySchemaOperationsRightLevels(string schemaName = null) {
			// Reads operation rights of the current user: for each SubjectSchemaUId, the row at
			// the lowest Position among the user's roles, with Can*Everything OR-ed into each
			// flag. Rows of unknown schemas are skipped, and schemas without any row are absent
			// from the result.
			Dictionary<string, SchemaOperationRightLevels> result = new Dictionary<string, SchemaOperationRightLevels>();
			var select = new Select(UserConnection)
					.Column("SubjectSchemaUId").Column("CanRead").Column("CanAppend").Column("CanEdit").Column("CanDelete")
					.From(EntitySchemaOperationsRightSchemaName);
			// With a schema name, joins to SysSchema and SysPackage are added here and their
			// filters after the WHERE block, so the query is narrowed to that name in the current
			// workspace.
			if (!string.IsNullOrEmpty(schemaName)) {
				select.InnerJoin("SysSchema")
					.On("SysSchema", "UId")
					.IsEqual(EntitySchemaOperationsRightSchemaName, "SubjectSchemaUId")
					.InnerJoin("SysPackage")
					.On("SysPackage", "Id")
					.IsEqual("SysSchema", "SysPackageId");
			}
			select.Where()
				.Exists(new Select(UserConnection)
					.Column(Column.Const(1))
					.From("SysAdminUnitInRole")
						.Where("SysAdminUnitInRole", "SysAdminUnitId")
						.IsEqual(Column.Parameter(_currentUserId))
						.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
						.IsEqual(EntitySchemaOperationsRightSchemaName, "SysAdminUnitId")
				).And(EntitySchemaOperationsRightSchemaName, "Position")
				.IsEqual(new Select(UserConnection)
					.Column(Func.Min("Position"))
					.From(EntitySchemaOperationsRightSchemaName)
					.As("MinRightPosition")
					.Where()
					.Exists(new Select(UserConnection)
						.Column(Column.Const(1))
						.From("SysAdminUnitInRole")
						.Where("SysAdminUnitInRole", "SysAdminUnitId")
						.IsEqual(Column.Parameter(_currentUserId))
						.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
						.IsEqual("MinRightPosition", "SysAdminUnitId"))
					.And("MinRightPosition", "SubjectSchemaUId")
					.IsEqual(EntitySchemaOperationsRightSchemaName, "SubjectSchemaUId")
				);
			// The filters for the joins added above go after the Position condition.
			if (!string.IsNullOrEmpty(schemaName)) {
				select.And("SysSchema", "Name").IsEqual(Column.Parameter(schemaName))
					.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(UserConnection.Workspace.Id));
			}
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						SchemaOperationRightLevels operation = SchemaOperationRightLevels.None;
						var uid = reader.GetColumnValue<Guid>("SubjectSchemaUId");
						string schemaNameFromSelect = FindEntitySchemaNameByUId(uid);
						if (!string.IsNullOrEmpty(schemaNameFromSelect)) {
							// Two winning rows for one schema, at the same lowest Position, raise
							// SecurityException instead of picking one.
							if (result.ContainsKey(schemaNameFromSelect)) {
								throw new System.Security.SecurityException(string.Format(
									new LocalizableString("Norlelia.Core",
										"DBSecurityEngine.Exception.Admin.SchemaHasSeveralIdenticalPositionsOnDistributionRightsForOperations"),
									schemaNameFromSelect));
							}
							// Flags are read as integers, and only the value 1 counts as set.
							if (reader.GetColumnValue<int>("CanRead") == 1 || GetCanExecuteOperation("CanSelectEverything")) {
								operation |= SchemaOperationRightLevels.CanRead;
							}
							if (reader.GetColumnValue<int>("CanAppend") == 1 || GetCanExecuteOperation("CanInsertEverything")) {
								operation |= SchemaOperationRightLevels.CanAppend;
							}
							if (reader.GetColumnValue<int>("CanEdit") == 1 || GetCanExecuteOperation("CanUpdateEverything")) {
								operation |= SchemaOperationRightLevels.CanEdit;
							}
							if (reader.GetColumnValue<int>("CanDelete") == 1 || GetCanExecuteOperation("CanDeleteEverything")) {
								operation |= SchemaOperationRightLevels.CanDelete;
							}
							result.Add(schemaNameFromSelect, operation);
						}
					}
				}
			}
			return result;
		}

		#endregion

		#region Methods: Internal

		#region SetCurrentUserInfo

		internal void SetCurrentUserInfo(SysUserInfo currentUser) {
			SetCurrentUserInfo(currentUser.Id, currentUser.Name);
		}

		/// <summary>
		/// Sets the id and login that every current-user query and cache lookup uses. It does not
		/// clear any data cached for an earlier user.
		/// </summary>
		internal void SetCurrentUserInfo(Guid currentUserId, string currentUserName) {
			_currentUserId = currentUserId;
			_currentUserName = currentUserName;
		}

		#endregion

		#region RecordDefRights

		/// <summary>
		/// Default rights applied when rights are added for a record inserted on behalf of userId.
		/// It reads rows of SysEntitySchemaRecordDefRight for the schema whose author is one of the
		/// user's roles, at the lowest Position for each grantee and operation. Each row carries
		/// the Default source id and Priority 1, and its column order matches
		/// GetRecordDefRightsSelectByOperation for the union.
		/// </summary>
		internal virtual Select GetRecordDefRightsSelect(Guid userId, QueryParameter schemaUIdParameter) {
			const string rightLevelFieldName = "RightLevel";
			const string operationFieldName = "Operation";
			return new Select(UserConnection)
					.Column("GranteeSysAdminUnitId")
					.Column(operationFieldName)
					.Column(rightLevelFieldName)
					.Column("Position")
					.Column(Column.Parameter(RecordRightSource.Def)).As("SourceId")
					.Column(Column.Parameter(1)).As("Priority")
					.From("SysEntitySchemaRecordDefRight")
					.Where("SubjectSchemaUId").IsEqual(schemaUIdParameter)
					.And().Exists(new Select(UserConnection)
						.Column(Column.Const(1))
						.From("SysAdminUnitInRole")
						.Where("SysAdminUnitInRole", "SysAdminUnitId")
						.IsEqual(Column.Parameter(userId))
						.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
						.IsEqual("SysEntitySchemaRecordDefRight", "AuthorSysAdminUnitId"))
						.And("Position").IsEqual(new Select(UserConnection)
							.Column(Func.Min("MinRightPosition", "Position"))
							.From("SysEntitySchemaRecordDefRight")
							.As("MinRightPosition")
							.Where("MinRightPosition", "SubjectSchemaUId")
							.IsEqual(schemaUIdParameter)
							.And().Exists(new Select(UserConnection)
								.Column(Column.Const(1))
								.From("SysAdminUnitInRole")
								.Where("SysAdminUnitInRole", "SysAdminUnitId")
								.IsEqual(Column.Parameter(userId))
								.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
								.IsEqual("MinRightPosition", "AuthorSysAdminUnitId"))
							.And("MinRightPosition", "GranteeSysAdminUnitId")
							.IsEqual("SysEntitySchemaRecordDefRight", "GranteeSysAdminUnitId")
							.And("MinRightPosition", operationFieldName)
							.IsEqual("SysEntitySchemaRecordDefRight", operationFieldName)) as Select;

		}

		/// <summary>
		/// One-row select over SysOneRecord that gives the user AllowAndGrant on one operation at
		/// Position 0, with the Author source id and Priority 0. Its column order matches
		/// GetRecordDefRightsSelect so the two can be unioned.
		/// </summary>
		internal Select GetRecordDefRightsSelectByOperation(QueryParameter userIdParameter, EntitySchemaRecordRightOperation operation) {
			const string fullRightFieldName = "FullRight";
			const string rightLevelFieldName = "RightLevel";
			const string operationFieldName = "Operation";
			Select result = new Select(UserConnection)
					.Column(userIdParameter).As("GranteeSysAdminUnitId")
					.Column(Column.Parameter((int)operation))
					.Column(Column.Parameter((int)EntitySchemaRecordRightLevel.AllowAndGrant))
					.Column(Column.Parameter(0)).As("Position")
					.Column(Column.Parameter(RecordRightSource.Author)).As("SourceId")
					.Column(Column.Parameter(0)).As("Priority")
					.From("SysOneRecord").As("CreatorDefRightsSelect") as Select;
			return result;
		}

		/// <summary>
		/// Builds, without running it, an insert-select that copies default rights into the
		/// schema's record rights table for recordId. Returns null when the UId names no known
		/// schema or the schema is not administrated by records. CreatedById and ModifiedById are
		/// both set to contactId.
		/// </summary>
		internal virtual InsertSelect GetRecordDefRightsInsert(Guid userId, Guid contactId, Guid schemaUId, Guid recordId, Guid ownerId, bool isNewRecord) {
			string schemaName = FindEntitySchemaNameByUId(schemaUId);
			if (string.IsNullOrEmpty(schemaName)) {
				return null;
			}
			bool isAdministratedByRecords = this.GetIsEntitySchemaAdministratedByRecordsInternal(schemaName);
			if (!isAdministratedByRecords) {
				return null;
			}
			QueryParameter userIdParameter = new QueryParameter("UserId", userId);
			QueryParameter schemaUIdParameter = new QueryParameter("SchemaUId", schemaUId);
			QueryParameter recordIdParameter = new QueryParameter("RecordId", recordId);
			QueryParameter contactIdParameter = new QueryParameter("ContactId", contactId);
			// For a new record, the author's AllowAndGrant rows for Read, Edit and Delete are
			// unioned onto the default rights.
			Query defRightsSlect = GetRecordDefRightsSelect(userId, schemaUIdParameter);
			if (isNewRecord) {
				defRightsSlect
					.Union(GetRecordDefRightsSelectByOperation(userIdParameter, EntitySchemaRecordRightOperation.Read))
					.Union(GetRecordDefRightsSelectByOperation(userIdParameter, EntitySchemaRecordRightOperation.Edit))
					.Union(GetRecordDefRightsSelectByOperation(userIdParameter, EntitySchemaRecordRightOperation.Delete));
			}
			// Outer select that fixes the column order for the insert: record, grantee, operation,
			// level, position, source and the two audit contacts.
			Query recordRightsSelect = new Select(UserConnection)
				.Column(recordIdParameter).As("RecordId")
				.Column("GranteeSysAdminUnitId").As("GranteeSysAdminUnitId")
				.Column("Operation").As("Operation")
				.Column("RightLevel").As("RightLevel")
				.Column("Position").As("Position")
				.Column("SourceId").As("SourceId")
				.Column(contactIdParameter)
				.Column(contactIdParameter)
				.From(defRightsSlect).As("DefRightsSelect") as Query;
			string recordRightsSchemaName = GetRecordRightsSchemaName(schemaName);
			InsertSelect result = new InsertSelect(UserConnection).Into(recordRightsSchemaName);
			result.Set("RecordId", "SysAdminUnitId", "Operation", "RightLevel", "Position", "SourceId", "CreatedById", "ModifiedById")
				.FromSelect(recordRightsSelect);
			// Parameters are initialized so callers such as AddDefRights can replace RecordId by
			// name before running the insert.
			result.InitializeParameters();
			return result;
		}

		/// <summary>
		/// Uses the current user's contact id for the audit columns.
		/// </summary>
		internal InsertSelect GetRecordDefRightsInsert(Guid userId, Guid schemaUId, Guid recordId, Guid ownerId, bool isNewRecord) {
			return GetRecordDefRightsInsert(userId, UserConnection.CurrentUser.ContactId, schemaUId, recordId, ownerId, isNewRecord);
		}

		/// <summary>
		/// Returns a command that keeps owner-sourced rights in line with a new owner, or null when
		/// the schema is unknown or not record-administrated, or the owner did not change. ownerId
		/// is a contact id and is turned into a SysAdminUnit id by a subselect.
		/// </summary>
		internal IDBCommand GetSynchronizeOwnerRecordRightsQuery(Guid userId, Guid schemaUId, Guid recordId, Guid ownerId, Guid oldOwnerId) {
			string schemaName = FindEntitySchemaNameByUId(schemaUId);
			if (string.IsNullOrEmpty(schemaName)) {
				return null;
			}
			bool isAdministratedByRecords = this.GetIsEntitySchemaAdministratedByRecordsInternal(schemaName);
			if (!isAdministratedByRecords || oldOwnerId.Equals(ownerId)) {
				return null;
			}
			QueryParameter userIdParameter = new QueryParameter("OwnerId", ownerId);
			QueryParameter recordIdParameter = new QueryParameter("RecordId", recordId);
			QueryParameter contactIdParameter = new QueryParameter("ContactId", UserConnection.CurrentUser.ContactId);
			// Top(1) keeps the subselect scalar when a contact has more than one unit.
			Select userIdSelect = new Select(UserConnection)
					.Top(1)
						.Column("Id")
						.From("SysAdminUnit").As("SysAdminUnit")
						.Where("ContactId")
						.IsEqual(userIdParameter) as Select;
			string recordRightsSchemaName = GetRecordRightsSchemaName(schemaName);
			// No previous owner: insert Read, Edit and Delete AllowAndGrant rows with the Owner
			// source at Position -1, lower than the 0 that the other inserts in this class use.
			if (oldOwnerId.IsEmpty()) {
				return new InsertSelect(UserConnection).Into(recordRightsSchemaName)
					.Set("RecordId", "SysAdminUnitId", "Operation", "RightLevel", "Position", "SourceId", "CreatedById", "ModifiedById")
					.FromSelect(new Select(UserConnection).Column(recordIdParameter).As("RecordId")
						.Column(userIdSelect).As("GranteeSysAdminUnitId")
						.Column(Column.Parameter(EntitySchemaRecordRightOperation.Read)).As("Operation")
						.Column(Column.Parameter(EntitySchemaRecordRightLevel.AllowAndGrant)).As("RightLevel")
						.Column(Column.Parameter(-1)).As("Position")
						.Column(Column.Parameter(RecordRightSource.Owner))
						.Column(contactIdParameter)
						.Column(contactIdParameter)
						.From("SysOneRecord").As("RightsSelect")
						.Union(new Select(UserConnection).Column(recordIdParameter).As("RecordId")
								.Column(userIdSelect).As("GranteeSysAdminUnitId")
								.Column(Column.Parameter(EntitySchemaRecordRightOperation.Edit)).As("Operation")
								.Column(Column.Parameter(EntitySchemaRecordRightLevel.AllowAndGrant)).As("RightLevel")
								.Column(Column.Parameter(-1)).As("Position")
								.Column(Column.Parameter(RecordRightSource.Owner))
								.Column(contactIdParameter)
								.Column(contactIdParameter)
								.From("SysOneRecord").As("RightsSelect"))
						.Union(new Select(UserConnection).Column(recordIdParameter).As("RecordId")
								.Column(userIdSelect).As("GranteeSysAdminUnitId")
								.Column(Column.Parameter(EntitySchemaRecordRightOperation.Delete)).As("Operation")
								.Column(Column.Parameter(EntitySchemaRecordRightLevel.AllowAndGrant)).As("RightLevel")
								.Column(Column.Parameter(-1)).As("Position")
								.Column(Column.Parameter(RecordRightSource.Owner))
								.Column(contactIdParameter)
								.Column(contactIdParameter)
								.From("SysOneRecord").As("RightsSelect")));
			}
			// Owner cleared: delete every Owner-sourced row of the record. Otherwise: move those
			// rows to the new owner's unit.
			return ownerId.IsEmpty() ? new Delete(UserConnection)
					.From(recordRightsSchemaName)
					.Where("RecordId")
					.IsEqual(recordIdParameter)
					.And("SourceId")
					.IsEqual(Column.Parameter(RecordRightSource.Owner)) as IDBCommand
				: new Update(UserConnection, recordRightsSchemaName)
					.Set("SysAdminUnitId", userIdSelect)
					.Where("RecordId")
					.IsEqual(recordIdParameter)
					.And("SourceId")
					.IsEqual(Column.Parameter(RecordRightSource.Owner)) as IDBCommand;
		}

		#endregion

		#endregion

		#region Methods: Public

		/// <summary>
		/// A null result means no record filter. That happens when the user (options.UserId if set,
		/// else the current user) may run the admin operation mapped from options.Operation, or
		/// when IsIgnoreSelectAdministratedByRecordsRights exempts the read. Otherwise the
		/// deny-aware or the simpler condition is built, according to options.UseDenyRecordRights.
		/// </summary>
		public virtual QueryCondition GetRecordsByRightCondition(RecordsByRightOptions options) {
			string operationCode = AdminOperations.FromEntitySchemaRecordRightOperation(options.Operation);
			if (options.UserId.IsEmpty() && GetCanExecuteOperation(operationCode)
				|| !options.UserId.IsEmpty() && GetCanExecuteOperation(operationCode, options.UserId)) {
				return null;
			}
			// Checked after the admin operation, so an exempted read costs no condition at all.
			if (IsIgnoreSelectAdministratedByRecordsRights(options)) {
				return null;
			}
			return options.UseDenyRecordRights ? GetRecordsByRightConditionUseDenyRecordRights(options) : GetRecordsByRightConditionWithoutDenyRecordRights(options);
		}

		/// <summary>
		/// Выполняет вставку записи в запись ACL об администрируемой записи
		/// </summary>
		public void AddDefRights(Guid primaryColumnValue, Guid userId, Guid contactId, EntitySchema schema) {
			// Adds default rights for a record that is already saved. An empty userId makes the
			// call do nothing.
			Guid emptyGUID = new Guid();
			if(emptyGUID.Equals(userId)) {
				return;
			}
			// Built for the root record-administrated schema with isNewRecord false, so no author
			// rows are added. The placeholder record id is replaced by parameter name below.
			InsertSelect defRightsInsert = this.GetRecordDefRightsInsert(userId, contactId, this.GetAdministratedByRecordsSchema(schema).UId, emptyGUID, emptyGUID, false);
			if(defRightsInsert != null) {
				defRightsInsert.Parameters.GetByName("RecordId").Value = primaryColumnValue;
				defRightsInsert.Execute();
			}
		}

		/// <summary>
		/// Выполняет вставку записи в запись ACL об администрируемой записи
		/// </summary>
		public void AddDefRights(Guid primaryColumnValue, EntitySchema schema) {
			// Uses the current user's id and contact id.
			AddDefRights(primaryColumnValue, this.UserConnection.CurrentUser.Id, this.UserConnection.CurrentUser.ContactId, schema);
		}

		/// <summary>
		/// Выполняет инизиализацию системы безопасности пользователя.
		/// </summary>
		/// <param name="userConnection">Пользовательское подключение.</param>
		public void Initialize(UserConnection userConnection) {
			// Must run before any other member. It sets UserConnection and creates the application
			// cache stores for other users' column and operation rights, each with its own key
			// prefix.
			_userConnection = userConnection;
			_loadedColumnRightLevels = new PrefixKeyTransformerProxy("LoadedColumnRightLevels", UserConnection.ApplicationCache);
			_loadedOperationRightLevels = new PrefixKeyTransformerProxy("LoadedOperationRightLevels", UserConnection.ApplicationCache);
		}

        
		/// <summary>
		/// Возвращает коллекцию организационных структур указанного пользователя.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		public Collection<Guid> GetUserAdminUnitCollection(Guid userId) {
			// Other users' unit collections are cached in the same session dictionary as the
			// current user's, under their own ids, and are loaded with GetAdminUnitListQuery on a
			// miss.
			if (userId == _currentUserId) {
				return GetUserAdminUnitCollection();
			}
			var adminUnitCollection = CurrentUserAdminUnitCollection;
			Collection<Guid> result;
			if (adminUnitCollection != null && adminUnitCollection.TryGetValue(userId, out result)) {
				return result;
			}
			result = new Collection<Guid>();
			IDBReadableCommand dbCommand = UserConnection.DBEngine.GetAdminUnitListQuery(userId);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = dbCommand.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						result.Add(reader.GetColumnValue<Guid>(("Id")));
					}
				}
			}
			// Writes the dictionary back so the session item is created even if it was null
			// before.
			var newAdminUnitCollection = adminUnitCollection ?? new Dictionary<Guid, Collection<Guid>>();
			newAdminUnitCollection.Add(userId, result);
			CurrentUserAdminUnitCollection = newAdminUnitCollection;
			return result;
		}

		/// <summary>
		/// Возвращает коллекцию организационных структур указанного пользователя.
		/// </summary>
		/// <param name="userName">Логин пользователя.</param>
		public Collection<Guid> GetUserAdminUnitCollection(string userName) {
			// A login equal to the current user's reuses the current-user path and its cache.
			if (userName == _currentUserName) {
				return GetUserAdminUnitCollection();
			}
			var result = new Collection<Guid>();
			var user = new SysAdminUnit(UserConnection);
			// When no SysAdminUnit has this Name, the result is the id of every top-level
			// organisation unit, and it is not cached.
			if (!user.FetchFromDB("Name", userName, true)) {
				var select = new Select(UserConnection)
								.Column("Id").From("SysAdminUnit")
								.Where("ParentRoleId").IsNull()
								.And("SysAdminUnitTypeValue").IsEqual(Column.Parameter((int)SysAdminUnitType.Organisation)) as Select;
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
						while (reader.Read()) {
							result.Add(TypeConverter.DBValueToGuid(reader[0]));
						}
					}
				}
				return result;
			}
			// A known login is cached under its SysAdminUnit id, as in the Guid overload.
			var adminUnitCollection = CurrentUserAdminUnitCollection;
			var userGuid = user.Id;
			if (adminUnitCollection != null && adminUnitCollection.TryGetValue(userGuid, out result)) {
				return result;
			}
			result = new Collection<Guid>();
			IDBReadableCommand dbCommand = UserConnection.DBEngine.GetAdminUnitListQuery(userGuid);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = dbCommand.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						result.Add(reader.GetColumnValue<Guid>(("Id")));
					}
				}
			}
			var newAdminUnitCollection = adminUnitCollection ?? new Dictionary<Guid, Collection<Guid>>();
			newAdminUnitCollection.Add(userGuid, result);
			CurrentUserAdminUnitCollection = newAdminUnitCollection;
			return result;
		}

		/// <summary>
		/// Возвращает коллекцию организационных структур текущего пользователя.
		/// </summary>
		public virtual Collection<Guid> GetUserAdminUnitCollection() {
			// Current user's collection, cached in the session under the current user id.
			return GetUserAdminUnitCollection(() => CurrentUserAdminUnitCollection, x => CurrentUserAdminUnitCollection = x, () => UserConnection.DBEngine.GetAdminUnitListQuery(_currentUserId));
		}

		/// <summary>
		/// Возвращает коллекцию организационных структур не имеющих подходящих записей из таблицы SysUserInRole
		/// для текущего пользователя.
		/// </summary>
		/// <returns>Коллекция организационных структур не имеющих подходящих записей из таблицы SysUserInRole.</returns>
		public virtual Collection<Guid> GetUserAdminUnitWithoutUserTypesCollection() {
			// Same loader with the query that leaves out units that come from user types, kept in
			// a separate session item.
			return GetUserAdminUnitCollection(() => CurrentUserAdminUnitWithoutUserTypesCollection,
				x => CurrentUserAdminUnitWithoutUserTypesCollection = x,
				() => UserConnection.DBEngine.GetAdminUnitListWithoutUserTypesQuery(_currentUserId));
		}

		/// <summary>
		/// Возвращает объект администрируемый записями.
		/// </summary>
		/// <param name="sourceSchema">Объект, для которого необходимо определить объект администрируемый записями.</param>
		/// <returns>Объект администрируемый записями.</returns>
		public EntitySchema GetAdministratedByRecordsSchema(EntitySchema sourceSchema) {
			// Walks up through every DB inheritance link until it reaches a schema with
			// inheritance IndependentTable. That root is where record rights live.
			return sourceSchema.DBInheritanceType != EntitySchemaDBInheritanceType.IndependentTable
				? GetAdministratedByRecordsSchema(sourceSchema.ParentSchema) : sourceSchema;
		}

		/// <summary>
		/// Возвращает схему хранения прав на записи для указанной схемы.
		/// </summary>
		/// <param name="schema">Схема, для которой нужно получить схему прав.</param>
		public EntitySchema GetRecordRightsSchema(EntitySchema schema) {
			// Returns null for schemas that are not administrated by records. Otherwise it builds
			// an in-memory EntitySchema of kind RecordRight describing the rights table, and
			// caches it by root schema name in the shared dictionary.
			if (!GetIsEntitySchemaAdministratedByRecordsInternal(schema.Name)) {
				return null;
			}
			// Rights live on the root schema, so every schema in one inheritance chain gets the
			// same rights schema and cache entry.
			schema = GetAdministratedByRecordsSchema(schema);
			string schemaName = schema.Name;
			bool isSerializedFromMetaData = schema.IsSerializedFromMetaData;
			// The lock makes check-then-add one step for callers of this method, so the schema is
			// built at most once per name.
			lock (((System.Collections.ICollection)RecordRightsEntitySchemas).SyncRoot) {
				if (RecordRightsEntitySchemas.ContainsKey(schemaName)) {
					return RecordRightsEntitySchemas[schemaName];
				}
				// The rights schema takes the data schema's UId, or its parent's when the schema
				// extends one, and its name from GetRecordRightsSchemaName.
				var result = new EntitySchema(schema.EntitySchemaManager) {
					UId = schema.ExtendParent ? schema.ParentSchemaUId : schema.UId,
					Kind = EntitySchemaKind.RecordRight,
					Name = GetRecordRightsSchemaName(schema),
					IsVirtual = false,
					IsSerializedFromMetaData = isSerializedFromMetaData
				};
				var dataValueTypeManager = schema.DataValueTypeManager;
				var columns = result.Columns;
				// Id, CreatedOn, CreatedBy, ModifiedOn and ModifiedBy follow the base entity
				// columns, with captions from SysBaseEntitySchema resources and fixed UIds.
				EntitySchemaColumn idColumn = new EntitySchemaColumn(schema, (GuidDataValueType)dataValueTypeManager.GetInstanceByName("Guid")) {
					UId = new Guid("{A930FC7A-B177-4A46-B93B-0E7503FACE0B}"),
					Name = "Id",
					IsSerializedFromMetaData = isSerializedFromMetaData
				};
				// Id gets its default from the SequentialGuid system value and is the primary
				// column.
				idColumn.DefValue.Source = EntitySchemaColumnDefSource.SystemValue;
				idColumn.DefValue.ValueSource = UserConnection.SystemValueManager.GetInstanceByName("SequentialGuid");
				result.PrimaryColumn = idColumn;
				columns.Add(idColumn);
				columns.Add(new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("DateTime")) {
					UId =  new Guid("{CD317842-540C-47B4-BFC7-79057C2E3C05}"),
					Name = "CreatedOn",
					EntitySchemaManagerName = schema.EntitySchemaManager.Name,
					Caption = new LocalizableString("Norlelia.Core", "SysBaseEntitySchema.Columns.CreatedOn.Caption"),
					DefValue = new EntitySchemaColumnDef {
						Source = EntitySchemaColumnDefSource.SystemValue,
						ValueSource = UserConnection.SystemValueManager.GetInstanceByName("CurrentDateTime")
					},
					IsSerializedFromMetaData = isSerializedFromMetaData
				});
				// CreatedBy and ModifiedBy reference Contact from the system manager for core
				// schemas and from the entity manager otherwise.
				var contactSchemaUId = Guid.Empty;
				if (schema.IsCoreSchema) {
					contactSchemaUId = UserConnection.SystemEntitySchemaManager.GetItemByName("Contact").UId;
				} else {
					contactSchemaUId = UserConnection.EntitySchemaManager.GetItemByName("Contact").UId;
				}
				columns.Add(new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("Lookup")) {
					UId = new Guid("{1818F7BD-111D-4B3B-AE93-C366514C4297}"),
					ReferenceSchemaUId = contactSchemaUId,
					Name = "CreatedBy",
					EntitySchemaManagerName = schema.EntitySchemaManager.Name,
					Caption = new LocalizableString("Norlelia.Core", "SysBaseEntitySchema.Columns.CreatedBy.Caption"),
					DefValue = new EntitySchemaColumnDef {
						Source = EntitySchemaColumnDefSource.SystemValue,
						ValueSource = UserConnection.SystemValueManager.GetInstanceByName("CurrentUserContact")
					},
					IsWeakReference = true,
					IsSerializedFromMetaData = isSerializedFromMetaData
				});
				columns.Add(new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("DateTime")) {
					UId = new Guid("{E191C6E8-1609-48A1-B9A2-99F71FC1CCD4}"),
					Name = "ModifiedOn",
					EntitySchemaManagerName = schema.EntitySchemaManager.Name,
					Caption = new LocalizableString("Norlelia.Core", "SysBaseEntitySchema.Columns.ModifiedOn.Caption"),
					DefValue = new EntitySchemaColumnDef {
						Source = EntitySchemaColumnDefSource.SystemValue,
						ValueSource = UserConnection.SystemValueManager.GetInstanceByName("CurrentDateTime")
					},
					IsSerializedFromMetaData = isSerializedFromMetaData
				});
				columns.Add(new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("Lookup")) {
					ReferenceSchemaUId = contactSchemaUId,
					UId = new Guid("{9C7BDD99-75BF-420B-9551-A6E3C3451283}"),
					Name = "ModifiedBy",
					EntitySchemaManagerName = schema.EntitySchemaManager.Name,
					Caption = new LocalizableString("Norlelia.Core", "SysBaseEntitySchema.Columns.ModifiedBy.Caption"),
					DefValue = new EntitySchemaColumnDef {
						Source = EntitySchemaColumnDefSource.SystemValue,
						ValueSource = UserConnection.SystemValueManager.GetInstanceByName("CurrentUserContact")
					},
					IsWeakReference = true,
					IsSerializedFromMetaData = isSerializedFromMetaData
				});
				// Record is a cascading, indexed lookup to the data schema, or to its parent when
				// the schema extends one.
				Guid recordSchemaUId = schema.ExtendParent ? schema.ParentSchemaUId : schema.UId;
				EntitySchemaColumn recordColumn = new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("Lookup")) {
					ReferenceSchemaUId = recordSchemaUId,
					UId = new Guid("{A06BC887-64C9-4B68-A3E2-66D590C4BD80}"),
					IsCascade = true,
					IsIndexed = true,
					Name = "Record",
					EntitySchemaManagerName = schema.EntitySchemaManager.Name,
					IsSerializedFromMetaData = isSerializedFromMetaData
				};
				columns.Add(recordColumn);
				var recordIndexColumn = EntitySchemaIndexUtilities.CreateEntitySchemaIndexColumn(recordColumn, OrderDirectionStrict.Ascending);
				// SysAdminUnit is the user or role the row grants to, as a cascading lookup owned
				// by the system schema manager.
				EntitySchemaColumn adminUnitColumn = new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("Lookup")) {
					ReferenceSchema = SystemEntitySchemaManager.GetInstanceByName("SysAdminUnit"),
					UId = new Guid("{AEB380EF-EAD0-4CD7-AB29-E0193EF04278}"),
					IsCascade = true,
					IsIndexed = true,
					Name = "SysAdminUnit",
					EntitySchemaManagerName = "SystemEntitySchemaManager",
					Caption = new LocalizableString("Norlelia.Core", "DBSecurityEngine.RecordRightsSchema.SysAdminUnit"),
				};
				columns.Add(adminUnitColumn);
				var adminUnitIndexColumn = EntitySchemaIndexUtilities.CreateEntitySchemaIndexColumn(adminUnitColumn, OrderDirectionStrict.Ascending);
				// Operation is a value list bound to EntitySchemaRecordRightOperation.
				EntitySchemaColumn operationColumn = new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("ValueList")){
					UId = new Guid("{759A2B92-0E7C-4B89-8CDB-686B008364ED}"),
					Name = "Operation",
					ReferenceValueListSchemaUId = new Guid("{E73BF101-8840-4D5A-BCC0-9C7A93C36DA5}"),
					ReferenceEnumType = typeof(Configuration.EntitySchemaRecordRightOperation),
					Caption = new LocalizableString("Norlelia.Core", "DBSecurityEngine.RecordRightsSchema.RightType"),
					ValueListSchemaManagerName = "SystemValueListSchemaManager",
					IsSerializedFromMetaData = isSerializedFromMetaData
				};
				columns.Add(operationColumn);
				var operationIndexColumn = EntitySchemaIndexUtilities.CreateEntitySchemaIndexColumn(operationColumn, OrderDirectionStrict.Ascending);
				// RightLevel is a value list bound to EntitySchemaRecordRightLevel.
				EntitySchemaColumn rightLevelColumn = new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("ValueList")) {
					UId = new Guid("{B5A95B71-6E6E-4143-A36A-B67154DD25A4}"),
					Name = "RightLevel",
					ReferenceValueListSchemaUId = new Guid("{CBBD239E-452B-430C-957C-B07C7AD73BD0}"),
					ReferenceEnumType = typeof(Configuration.EntitySchemaRecordRightLevel),
					Caption = new LocalizableString("Norlelia.Core", "EntitySchemaRecordOperationRightLevel.Caption"),
					ValueListSchemaManagerName = "SystemValueListSchemaManager",
					IsSerializedFromMetaData = isSerializedFromMetaData
				};
				columns.Add(rightLevelColumn);
				var rightLevelIndexColumn = EntitySchemaIndexUtilities.CreateEntitySchemaIndexColumn(rightLevelColumn, OrderDirectionStrict.Ascending);
				// Position orders rows of the same record and operation; the row with the lowest
				// Position wins in the deny-aware reads.
				columns.Add(new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("Integer")) {
					UId = new Guid("{70147D66-C285-4EB3-BDD6-1991EEACD876}"),
					Name = "Position",
					Caption = new LocalizableString("Norlelia.Core", "DBSecurityEngine.RecordRightsSchema.Position"),
					IsIndexed = true,
					IsSerializedFromMetaData = isSerializedFromMetaData
				});
				// Source references SysEntitySchemaRecRightSource, whose Author, Default, Manual
				// and Owner ids RecordRightSource holds.
				EntitySchemaColumn recordRightSourceColumn = new EntitySchemaColumn(schema, dataValueTypeManager.GetInstanceByName("Lookup")) {
					ReferenceSchema = SystemEntitySchemaManager.GetInstanceByName("SysEntitySchemaRecRightSource"),
					UId = new Guid("{87ADEF70-EFD4-4251-9B1F-BE01EDE17A81}"),
					IsIndexed = true,
					Name = "Source",
					Caption = new LocalizableString("Norlelia.Core", "DBSecurityEngine.RecordRightsSchema.Source"),
					EntitySchemaManagerName = "SystemEntitySchemaManager",
					IsSerializedFromMetaData = isSerializedFromMetaData
				};
				columns.Add(recordRightSourceColumn);
				var recordRightSourceIndexColumn = EntitySchemaIndexUtilities.CreateEntitySchemaIndexColumn(recordRightSourceColumn, OrderDirectionStrict.Ascending);
				// First index over Record, SysAdminUnit, Operation and RightLevel, named by
				// RecordSourceIndexName.
				var recordSourceIndexColumns = new EntitySchemaIndexColumnCollection() {
					recordIndexColumn,
					adminUnitIndexColumn,
					operationIndexColumn,
					rightLevelIndexColumn,
				};
				// Second index over Record and Source, named by
				// RecordSysAdminUnitOperationRightLevelIndexName.
				var recordSysAdminUnitOperationRightLevelIndexColumns = new EntitySchemaIndexColumnCollection();
				recordSysAdminUnitOperationRightLevelIndexColumns.Add(recordIndexColumn);
				recordSysAdminUnitOperationRightLevelIndexColumns.Add(recordRightSourceIndexColumn);
				var recordSourceIndex = EntitySchemaIndexUtilities.CreateEntitySchemaIndex(recordSourceIndexColumns, false, false, this.RecordSourceIndexName);
				var recordSysAdminUnitOperationRightLevel = EntitySchemaIndexUtilities.CreateEntitySchemaIndex(recordSysAdminUnitOperationRightLevelIndexColumns, false, false, this.RecordSysAdminUnitOperationRightLevelIndexName);
				result.Indexes.Add(recordSourceIndex);
				result.Indexes.Add(recordSysAdminUnitOperationRightLevel);
				// Cached under the root schema's name, the same key checked at the start of the
				// lock.
				RecordRightsEntitySchemas.Add(schemaName, result);
				return result;
			}
		}

		/// <summary>
		/// Проверяет, что объект администрируется операциями над объектами.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public virtual bool GetIsEntitySchemaAdministratedByOperations(string schemaName) {
			// Reads the workspace's name list of schemas administrated by operations. The
			// name-based operation checks use it to choose between loaded rights and license-only
			// rights.
			return Workspace.AdministratedByOperationsSchemaNames.Contains(schemaName);
		}

		/// <summary>
		/// Проверяет, что объект администрируется операциями над объектами.
		/// </summary>
		/// <param name="schema">Объект.</param>
		public bool GetIsEntitySchemaAdministratedByOperations(EntitySchema schema) {
			// Decided by the schema's name, not its UId.
			return GetIsEntitySchemaAdministratedByOperations(schema.Name);
		}

		/// <summary>
		/// Проверяет, что объект администрируется операциями над объектами.
		/// </summary>
		/// <param name="schemaUId">Идентификатор объекта.</param>
		public virtual bool GetIsEntitySchemaAdministratedByOperations(Guid schemaUId) {
			// Reads the UId list, which the name-only overloads do not change.
			return Workspace.AdministratedByOperationsSchemaUIds.Contains(schemaUId);
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости объекта операциями.
		/// </summary>
		/// <param name="schema">Объект.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется операциями.</param>
		public virtual void SetEntitySchemaAdministratedByOperations(EntitySchema schema, bool isAdministrated) {
			// Keeps the name and UId lists in step, deciding by the name list alone. It adds both
			// when the name is absent and removes both when it is present; otherwise nothing
			// changes. Example: setting true twice adds once.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByOperations");
			var uids = Workspace.AdministratedByOperationsSchemaUIds;
			var names = Workspace.AdministratedByOperationsSchemaNames;
			Guid uid = schema.UId;
			string name = schema.Name;
			if (isAdministrated && !names.Contains(name)) {
				uids.Add(uid);
				names.Add(name);
				return;
			}
			if (!isAdministrated && names.Contains(name)) {
				uids.Remove(uid);
				names.Remove(name);
			}
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости объекта операциями.
		/// </summary>
		/// <param name="schemaName">Имя объекта для установки признака администрируемости операциями.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется операциями.</param>
		public void SetEntitySchemaAdministratedByOperations(string schemaName, bool isAdministrated) {
			// Changes only the name list; the UId list is left as it is.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByOperations");
			var names = Workspace.AdministratedByOperationsSchemaNames;
			if (isAdministrated && !names.Contains(schemaName)) {
				names.Add(schemaName);
				return;
			}
			if (!isAdministrated && names.Contains(schemaName)) {
				names.Remove(schemaName);
			}
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости объекта операциями.
		/// </summary>
		/// <param name="schemaUId">Идентификатор объекта для установки признака администрируемости операциями.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется операциями.</param>
		public void SetEntitySchemaAdministratedByOperations(Guid schemaUId, bool isAdministrated) {
			// Changes only the UId list; the name list is left as it is.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByOperations");
			var uids = Workspace.AdministratedByOperationsSchemaUIds;
			if (isAdministrated && !uids.Contains(schemaUId)) {
				uids.Add(schemaUId);
				return;
			}
			if (!isAdministrated && uids.Contains(schemaUId)) {
				uids.Remove(schemaUId);
			}
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется записями.
		/// </summary>
		/// <param name="schema">Схема, для которой проверяется признак администрируемости записями.</param>
		public virtual bool GetIsEntitySchemaAdministratedByRecords(EntitySchema schema) {
			// Decided by name through the workspace's name list.
			return GetIsEntitySchemaAdministratedByRecordsInternal(schema.Name);
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется записями.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public virtual bool GetIsEntitySchemaAdministratedByRecords(string schemaName) {
			return GetIsEntitySchemaAdministratedByRecordsInternal(schemaName);
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется записями.
		/// </summary>
		/// <param name="schemaUId">Идентификатор объекта.</param>
		public virtual bool GetIsEntitySchemaAdministratedByRecords(Guid schemaUId) {
			return GetIsEntitySchemaAdministratedByRecordsInternal(schemaUId);
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости объекта записями.
		/// </summary>
		/// <param name="schema">Объект, для которого нужно установить признак администрируемости записями.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется записями.</param>
		public virtual void SetEntitySchemaAdministratedByRecords(EntitySchema schema, bool isAdministrated) {
			// Same paired update for the record-administration lists, deciding by the name list
			// alone.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByRecords");
			var uids = Workspace.AdministratedByRecordsSchemaUIds;
			var names = Workspace.AdministratedByRecordsSchemaNames;
			Guid uid = schema.UId;
			string name = schema.Name;
			if (isAdministrated && !names.Contains(name)) {
				uids.Add(uid);
				names.Add(name);
				return;
			}
			if (!isAdministrated && names.Contains(name)) {
				uids.Remove(uid);
				names.Remove(name);
			}
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости объекта записями.
		/// </summary>
		/// <param name="schemaName">Имя объекта, для которого нужно установить признак администрируемости записями</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется записями.</param>
		public void SetEntitySchemaAdministratedByRecords(string schemaName, bool isAdministrated) {
			// Changes only the name list of record-administrated schemas.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByRecords");
			var names = Workspace.AdministratedByRecordsSchemaNames;
			if (isAdministrated && !names.Contains(schemaName)) {
				names.Add(schemaName);
				return;
			}
			if (!isAdministrated && names.Contains(schemaName)) {
				names.Remove(schemaName);
			}
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости объекта записями.
		/// </summary>
		/// <param name="schemaUId">Идентификатор объекта, для которого нужно установить признак администрируемости записями.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется записями.</param>
		public void SetEntitySchemaAdministratedByRecords(Guid schemaUId, bool isAdministrated) {
			// Changes only the UId list of record-administrated schemas.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByRecords");
			var uids = Workspace.AdministratedByRecordsSchemaUIds;
			if (isAdministrated && !uids.Contains(schemaUId)) {
				uids.Add(schemaUId);
				return;
			}
			if (!isAdministrated && uids.Contains(schemaUId)) {
				uids.Remove(schemaUId);
			}
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется колонками.
		/// </summary>
		/// <param name="schema">Схема, для которой проверяется признак администрируемости колонками.</param>
		public bool GetIsEntitySchemaAdministratedByColumns(EntitySchema schema) {
			return GetIsEntitySchemaAdministratedByColumns(schema.Name);
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется колонками.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public virtual bool GetIsEntitySchemaAdministratedByColumns(string schemaName) {
			// Column administration at schema level is read from the workspace's name list.
			return Workspace.AdministratedByColumnsSchemaNames.Contains(schemaName);
		}

		/// <summary>
		/// Возвращает значение признака указания, что объект администрируется колонками.
		/// </summary>
		/// <param name="schemaUId">Идентификатор объекта.</param>
		public virtual bool GetIsEntitySchemaAdministratedByColumns(Guid schemaUId) {
			return Workspace.AdministratedByColumnsSchemaUIds.Contains(schemaUId);
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости колонками.
		/// </summary>
		/// <param name="schema">Объект, для которого нужно установить признак администрируемости колонками.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется колонками.</param>
		public virtual void SetEntitySchemaAdministratedByColumns(EntitySchema schema, bool isAdministrated) {
			// Same paired update for the column-administration lists, deciding by the name list
			// alone.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByColumns");
			var uids = Workspace.AdministratedByColumnsSchemaUIds;
			var names = Workspace.AdministratedByColumnsSchemaNames;
			Guid uid = schema.UId;
			string name = schema.Name;
			if (isAdministrated && !names.Contains(name)) {
				uids.Add(uid);
				names.Add(name);
				return;
			}
			if (!isAdministrated && names.Contains(name)) {
				uids.Remove(uid);
				names.Remove(name);
			}
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости колонками.
		/// </summary>
		/// <param name="schemaName">Имя объекта, для которого нужно установить признак администрируемости колонками</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется колонками.</param>
		public void SetEntitySchemaAdministratedByColumns(string schemaName, bool isAdministrated) {
			// Changes only the name list of column-administrated schemas.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByColumns");
			var names = Workspace.AdministratedByColumnsSchemaNames;
			if (isAdministrated && !names.Contains(schemaName)) {
				names.Add(schemaName);
				return;
			}
			if (!isAdministrated && names.Contains(schemaName)) {
				names.Remove(schemaName);
			}
		}

		/// <summary>
		/// Устанавливает значение признака администрируемости колонками.
		/// </summary>
		/// <param name="schemaUId">Идентификатор объекта, для которого нужно установить признак администрируемости колонками.</param>
		/// <param name="isAdministrated">Признак указания, что объект администрируется колонками.</param>
		public void SetEntitySchemaAdministratedByColumns(Guid schemaUId, bool isAdministrated) {
			// Changes only the UId list of column-administrated schemas.
			CheckCanExecuteOperation("CanChangeEntitySchemaAdministraitedByColumns");
			var uids = Workspace.AdministratedByColumnsSchemaUIds;
			if (isAdministrated && !uids.Contains(schemaUId)) {
				uids.Add(schemaUId);
				return;
			}
			if (!isAdministrated && uids.Contains(schemaUId)) {
				uids.Remove(schemaUId);
			}
		}

		/// <summary>
		/// Проверяет, что колонка объекта администрируется.
		/// </summary>
		/// <param name="schema">Объект.</param>
		/// <param name="column">Колонка.</param>
		public bool GetIsEntitySchemaColumnAdministrated(EntitySchema schema, EntitySchemaColumn column) {
			return GetIsEntitySchemaColumnAdministrated(schema.Name, column.Name);
		}

		/// <summary>
		/// Проверяет, что колонка объекта администрируется.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public virtual bool GetIsEntitySchemaColumnAdministrated(string schemaName, string columnName) {
			// Administration of single columns is stored as "Schema.Column" strings in one
			// workspace list, for example "Account.Owner".
			return Workspace.AdministratedColumnNames.Contains(schemaName + "." + columnName);
		}

		/// <summary>
		/// Устанавливает указание, что колонка объекта администрируется.
		/// </summary>
		/// <param name="schema">Объект.</param>
		/// <param name="column">Колонка.</param>
		/// <param name="isAdministrated">Признак указания, что колонка объекта администрируется.</param>
		public void SetEntitySchemaColumnAdministrated(EntitySchema schema, EntitySchemaColumn column,
					bool isAdministrated) {
			// Adds or removes the "Schema.Column" key only when its current state differs from
			// isAdministrated.
			CheckCanExecuteOperation("CanChangeEntitySchemaColumnAdministraited");
			string schemaColumnName = schema.Name + "." + column.Name;
			var names = Workspace.AdministratedColumnNames;
			if (isAdministrated && !names.Contains(schemaColumnName)) {
				names.Add(schemaColumnName);
				return;
			}
			if (!isAdministrated && names.Contains(schemaColumnName)) {
				names.Remove(schemaColumnName);
			}
		}

		/// <summary>
		/// Устанавливает указание, что колонка объекта администрируется.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		/// <param name="isAdministrated">Признак указания, что колонка объекта администрируется.</param>
		public void SetEntitySchemaColumnAdministrated(string schemaName, string columnName, bool isAdministrated) {
			// Same as the overload above, with names given directly.
			CheckCanExecuteOperation("CanChangeEntitySchemaColumnAdministraited");
			string schemaColumnName = schemaName + "." + columnName;
			var names = Workspace.AdministratedColumnNames;
			if (isAdministrated && !names.Contains(schemaColumnName)) {
				names.Add(schemaColumnName);
				return;
			}
			if (!isAdministrated && names.Contains(schemaColumnName)) {
				names.Remove(schemaColumnName);
			}
		}

		/// <summary>
		/// Очищает кеш коллекций полномочий организационной структуры.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор организационной структуры.</param>
		public void ClearAdminUnitExpressionsCache(Guid adminUnitId) {
			// Acts only for the current user. It drops the expressions field and the whole session
			// dictionary of unit collections, which also holds other users' collections fetched in
			// this session. The without-user-types collection is kept.
			if (adminUnitId.Equals(_currentUserId)) {
				if (_currentUserAdminUnitExpressions != null) {
					_currentUserAdminUnitExpressions = null;
				}
				if (CurrentUserAdminUnitCollection != null) {
					CurrentUserAdminUnitCollection = null;
				}
			}
		}

		/// <summary>
		/// Очищает кеш прав на операции над объектами.
		/// </summary>
		public void ClearOperationRightsCache() {
			// Expires every other user's entry in the application cache group and drops the
			// current user's session map.
			CacheStoreUtilities.ExpireGroup(LoadedOperationRightLevels, "LoadedOperationRightLevels");
			CurrentUserLoadedOperationRightLevels = null;
		}

		/// <summary>
		/// Очищает кеш прав на колонки.
		/// </summary>
		public void ClearColumnRightsCache() {
			// Same for column rights: expires the per-user application cache group and drops the
			// session map keyed by column UId.
			CacheStoreUtilities.ExpireGroup(LoadedColumnRightLevels, "LoadedColumnRightLevels");
			CurrentUserLoadedColumnRightLevels = null;
		}

		/// <summary>
		/// Очищает кеш прав на выполнение администраторских операций.
		/// </summary>
		public void ClearUserAdministratedOperationsCache() {
			// The next check of any code reloads the whole map from the database.
			CurrentUserAdministratedOperations = null;
		}

		/// <summary>
		/// Очищает кеш прав.
		/// </summary>
		public void ClearRightsCache() {
			// Clears operation, column and admin operation caches and the record rights schema
			// name map. Admin unit collections and external service rights are kept.
			ClearOperationRightsCache();
			ClearColumnRightsCache();
			ClearUserAdministratedOperationsCache();
			RealRecordRightSchemaNames.Clear();
		}

		#region GetExtServiceOperationsRightLevel

		/// <summary>
		/// Возвращает права на операции с объектами, выполняемые через внешние приложения.
		/// </summary>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		public virtual SchemaOperationRightLevels GetExtServiceOperationsRightLevel(string schemaName) {
			// Loads the current user's external service rights for all schemas once into a session
			// item, using the same lowest-Position rule as entity operation rights but without
			// Can*Everything. A schema with no row gets None.
			var cache = UserConnectionUtilities.GetSessionCacheItemWithRequestDataCaching<Dictionary<string, SchemaOperationRightLevels>>(UserConnection,
				"CurrentUserLoadedExtServiceOperationRightLevels");
			if (cache == null) {
				cache = new Dictionary<string, SchemaOperationRightLevels>();
				Select select = new Select(UserConnection)
						.Column("SubjectSchemaUId").Column("CanRead").Column("CanAppend").Column("CanEdit").Column("CanDelete")
						.From(ExtServiceOperationsRightSchemaName)
						.Where()
						.Exists(new Select(UserConnection)
							.Column(Column.Const(1))
							.From("SysAdminUnitInRole")
							.Where("SysAdminUnitInRole", "SysAdminUnitId")
							.IsEqual(Column.Parameter(_currentUserId))
							.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
							.IsEqual(ExtServiceOperationsRightSchemaName, "SysAdminUnitId"))
						.And("Position")
						.IsEqual(new Select(UserConnection)
							.Column(Func.Min("Position"))
							.From(ExtServiceOperationsRightSchemaName)
							.As("MinRightPosition")
							.Where()
							.Exists(new Select(UserConnection)
								.Column(Column.Const(1))
								.From("SysAdminUnitInRole")
								.Where("SysAdminUnitInRole", "SysAdminUnitId")
								.IsEqual(Column.Parameter(_currentUserId))
								.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
								.IsEqual("MinRightPosition", "SysAdminUnitId"))
							.And("MinRightPosition", "SubjectSchemaUId")
							.IsEqual(ExtServiceOperationsRightSchemaName, "SubjectSchemaUId")) as Select;
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
						while (reader.Read()) {
							SchemaOperationRightLevels operation = SchemaOperationRightLevels.None;
							string schemaName1 = FindEntitySchemaNameByUId(TypeConverter.DBValueToGuid(reader[0]));
							if (!string.IsNullOrEmpty(schemaName1)) {
								// Two winning rows for one schema raise SecurityException.
								if (cache.ContainsKey(schemaName1)) {
									throw new System.Security.SecurityException(string.Format(
										new LocalizableString("Norlelia.Core",
											"DBSecurityEngine.Exception.Admin.SchemaHasSeveralIdenticalPositionsOnDistributionRightsForOperations"),
										schemaName1));
								}
								// Columns are read by position: 1 is CanRead, 2 CanAppend, 3
								// CanEdit and 4 CanDelete, each counted only when it equals 1.
								if (TypeConverter.DBValueToInt(reader[1]) == 1) {
									operation |= SchemaOperationRightLevels.CanRead;
								}
								if (TypeConverter.DBValueToInt(reader[2]) == 1) {
									operation |= SchemaOperationRightLevels.CanAppend;
								}
								if (TypeConverter.DBValueToInt(reader[3]) == 1) {
									operation |= SchemaOperationRightLevels.CanEdit;
								}
								if (TypeConverter.DBValueToInt(reader[4]) == 1) {
									operation |= SchemaOperationRightLevels.CanDelete;
								}
								cache.Add(schemaName1, operation);
							}
						}
					}
				}
				UserConnectionUtilities.SetSessionCacheItemWithRequestDataCaching(UserConnection,
					"CurrentUserLoadedExtServiceOperationRightLevels", cache);
			}
			// Schemas missing from the map, including unknown names, give None.
			SchemaOperationRightLevels result;
			return cache.TryGetValue(schemaName, out result)
				? result
				: SchemaOperationRightLevels.None;
		}

		#endregion

		#region SetExtServiceOperationRightLevel

		/// <summary>
		/// Устанавливает уровень права администрируемого пользователя или роли на операций с объектом через внешние приложения.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaUId">Идентификатор изучаемого объекта.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на операцию с объектом.</param>
		public Guid SetExtServiceOperationsRightLevel(Guid adminUnitId, Guid schemaUId, SchemaOperationRightLevels rightLevel) {
			// Writes the whole flag set through SetOperationsRightLevelInternal, then logs the
			// change with the row id.
			Guid recordId = SetOperationsRightLevelInternal(adminUnitId, schemaUId, rightLevel,
				ExtServiceOperationsRightSchemaName);
			OperationLogger.Instance.LogEntitySchemaExternalServiceRightEdit(UserConnection, recordId);
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права администрируемого пользователя или роли на операций с объектом через внешние приложения.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на операцию с объектом.</param>
		public Guid SetExtServiceOperationsRightLevel(Guid adminUnitId, string schemaName, SchemaOperationRightLevels rightLevel) {
			// An unknown name gives Guid.Empty as the schema UId, which is passed on unchanged.
			Guid schemaUId = this.GetEntitySchemaUId(schemaName);
			return SetExtServiceOperationsRightLevel(adminUnitId, schemaUId, rightLevel);
		}

		#endregion

		#region DeleteExtServiceOperationRightLevel

		/// <summary>
		/// Удаляет уровень права администрируемого пользователя или роли на операцию с объектом через внешние приложения.
		/// </summary>
		/// <param name="recordId">Идентификатор записи с уровнем прав на операцию с объектом.</param>
		public void DeleteExtServiceOperationsRightLevel(Guid recordId) {
			// The log call runs before the delete.
			CheckCanExecuteOperation("CanChangeEntitySchemaOperationRightLevel");
			Delete delete = new Delete(UserConnection).From(ExtServiceOperationsRightSchemaName)
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Delete;
			OperationLogger.Instance.LogEntitySchemaExternalServiceRightDelete(UserConnection, recordId);
			delete.Execute();
		}

		#endregion

		#region SetExtServiceOperationAllowed

		/// <summary>
		/// Устанавливает признак разрешения операции на уровне объекта для администрируемого пользователя или роли.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaUId">Идентификатор изучаемого объекта.</param>
		/// <param name="operation">Операция с объектом.</param>
		/// <param name="isAllowed">Признак разрешения операции с объектом.</param>
		public Guid SetExtServiceOperationAllowed(Guid adminUnitId, Guid schemaUId, SchemaOperationRightLevels operation,
				bool isAllowed) {
			// Changes only the named flags, then logs the row id.
			Guid recordId = SetOperationAllowedInternal(adminUnitId, schemaUId, operation, isAllowed,
				ExtServiceOperationsRightSchemaName);
			OperationLogger.Instance.LogEntitySchemaExternalServiceRightEdit(UserConnection, recordId);
			return recordId;
		}

		/// <summary>
		/// Устанавливает признак разрешения операции на уровне объекта для администрируемого пользователя или роли.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="operation">Операция с объектом.</param>
		/// <param name="isAllowed">Признак разрешения операции с объектом.</param>
		public Guid SetExtServiceOperationAllowed(Guid adminUnitId, string schemaName, SchemaOperationRightLevels operation,
				bool isAllowed) {
			// Resolves the name, changes only the named flags and logs, without going through the
			// UId overload.
			Guid schemaUId = GetEntitySchemaUId(schemaName);
			Guid recordId = SetOperationAllowedInternal(adminUnitId, schemaUId, operation, isAllowed,
				ExtServiceOperationsRightSchemaName);
			OperationLogger.Instance.LogEntitySchemaExternalServiceRightEdit(UserConnection, recordId);
			return recordId;
		}

		#endregion

		#region Methods: Public, EntitySchemaOperations

		#region GetEntitySchemaOperationsRightLevel

		/// <summary>
		/// Возвращает права на операции с объектами для указанного пользователя.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		public virtual SchemaOperationRightLevels GetEntitySchemaOperationsRightLevel(Guid userId, string schemaName) {
			// The current user goes through the session-cached overload. Other users use the
			// application cache store, keyed by user id string.
			if (userId == _currentUserId) {
				return GetEntitySchemaOperationsRightLevel(schemaName);
			}
			string userIdString = userId.ToString();
			// The as-cast gives null for a missing entry, which counts as not loaded.
			Dictionary<string, SchemaOperationRightLevels> cache = LoadedOperationRightLevels[userIdString]
				as Dictionary<string, SchemaOperationRightLevels>;
			// Rights for all schemas are loaded only when the license helper is initialized.
			// Otherwise cache stays null and the checks below decide on their own.
			if (cache == null && UserConnection.LicHelper.IsInitialized) {
				cache = new Dictionary<string, SchemaOperationRightLevels>();
				Select select = new Select(UserConnection).Column("SubjectSchemaUId")
						.Column("CanRead").Column("CanAppend").Column("CanEdit").Column("CanDelete")
						.From(EntitySchemaOperationsRightSchemaName)
						.Where().Exists(new Select(UserConnection).Column(Column.Const(1))
								.From("SysAdminUnitInRole").Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(Column.Parameter(userId))
								.And("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual(EntitySchemaOperationsRightSchemaName, "SysAdminUnitId"))
						.And("Position").IsEqual(new Select(UserConnection).Column(Func.Min("MinRightPosition", "Position"))
								.From(EntitySchemaOperationsRightSchemaName).As("MinRightPosition").Where()
								.Exists(new Select(UserConnection).Column(Column.Const(1))
									.From("SysAdminUnitInRole").Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(Column.Parameter(userId))
									.And("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual("MinRightPosition", "SysAdminUnitId"))
								.And("MinRightPosition", "SubjectSchemaUId").IsEqual(EntitySchemaOperationsRightSchemaName, "SubjectSchemaUId")) as Select;
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
						while (reader.Read()) {
							string objName = FindEntitySchemaNameByUId(UserConnection.DBTypeConverter.DBValueToGuid(reader[0]));
							if (!string.IsNullOrEmpty(objName)) {
								SchemaOperationRightLevels operation = SchemaOperationRightLevels.None;
								// Each flag also OR-s in the matching Can*Everything operation of
								// userId, which is a database query per flag per row.
								if (TypeConverter.DBValueToInt(reader[1]) == 1 || GetCanExecuteOperation("CanSelectEverything", userId)) {
									operation |= SchemaOperationRightLevels.CanRead;
								}
								if (TypeConverter.DBValueToInt(reader[2]) == 1 || GetCanExecuteOperation("CanInsertEverything", userId)) {
									operation |= SchemaOperationRightLevels.CanAppend;
								}
								if (TypeConverter.DBValueToInt(reader[3]) == 1 || GetCanExecuteOperation("CanUpdateEverything", userId)) {
									operation |= SchemaOperationRightLevels.CanEdit;
								}
								if (TypeConverter.DBValueToInt(reader[4]) == 1 || GetCanExecuteOperation("CanDeleteEverything", userId)) {
									operation |= SchemaOperationRightLevels.CanDelete;
								}
								cache[objName] = operation;
							}
						}
					}
				}
				// Licensed schemas are then masked by the user's license rights: the "All" entry
				// OR-ed with the schema's own entry. Example: stored CanRead | CanEdit, All of
				// CanRead and a schema entry of CanEdit give CanRead | CanEdit; with no entries
				// the result is None.
				var userLicEntities = UserConnection.LicHelper.GetUserLicEntitiesOperations(userId);
				var licEntities = UserConnection.LicHelper.LicEntities;
				// A missing "All" entry counts as no rights.
				var allLicRights = (SchemaOperationRightLevels)(userLicEntities.ContainsKey("All")? userLicEntities["All"] : 0);
				// Keys are copied first because the loop writes back into the same dictionary.
				var schemas = new string[cache.Count];
				cache.Keys.CopyTo(schemas, 0);
				foreach (var schema in schemas) {
					if (!licEntities.Contains(schema)){
						continue;
					}
					var objLicRights = (SchemaOperationRightLevels) (userLicEntities.ContainsKey(schema) ? userLicEntities[schema] : 0);
					objLicRights = allLicRights | objLicRights;
					cache[schema] = cache[schema] & objLicRights;
				}
				LoadedOperationRightLevels[userIdString] = cache;
			}
			// Loaded rows apply only to schemas administrated by operations.
			var isSchemaAdministratedByOperations = GetIsEntitySchemaAdministratedByOperations(schemaName);
			if (cache != null && isSchemaAdministratedByOperations && cache.ContainsKey(schemaName)) {
				return cache[schemaName];
			}
			// For schemas not administrated by operations, the result is All without license data
			// or for unlicensed schemas, and otherwise the license rights alone.
			if (!isSchemaAdministratedByOperations) {
				if (!UserConnection.LicHelper.IsInitialized) {
					return SchemaOperationRightLevels.All;
				}
				var licRights = UserConnection.LicHelper.GetUserLicEntitiesOperations(userId);
				if (!UserConnection.LicHelper.LicEntities.Contains(schemaName)){
					return SchemaOperationRightLevels.All;
				}
				var allRights = licRights.ContainsKey("All") ? licRights["All"] : 0;
				var objRights = (SchemaOperationRightLevels)(licRights.ContainsKey(schemaName) ? licRights[schemaName] : 0);
				return (SchemaOperationRightLevels)allRights | objRights;
			}
			// An administrated schema with no row for this user gets only the Can*Everything
			// grants of that user.
			SchemaOperationRightLevels result = SchemaOperationRightLevels.None;
			if (isSchemaAdministratedByOperations) {
				if (GetCanExecuteOperation("CanSelectEverything", userId)) {
					result |= SchemaOperationRightLevels.CanRead;
				}
				if (GetCanExecuteOperation("CanInsertEverything", userId)) {
					result |= SchemaOperationRightLevels.CanAppend;
				}
				if (GetCanExecuteOperation("CanUpdateEverything", userId)) {
					result |= SchemaOperationRightLevels.CanEdit;
				}
				if (GetCanExecuteOperation("CanDeleteEverything", userId)) {
					result |= SchemaOperationRightLevels.CanDelete;
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает права на операции с объектами для администрируемого пользователя или роли.
		/// </summary>
		/// <param name="schemaName">Имя схемы объекта.</param>
		public virtual SchemaOperationRightLevels GetEntitySchemaOperationsRightLevel(string schemaName) {
			// Preloads all operation rights into the session when the license helper is
			// initialized. If it is not, the map stays null, and administrated schemas fall to
			// GetDefOperationRightLevel on every call.
			if (CurrentUserLoadedOperationRightLevels == null && UserConnection.LicHelper.IsInitialized) {
				CurrentUserLoadedOperationRightLevels = GetEntitySchemaOperationsRightLevels();
			}
			// Loaded rights apply only to schemas administrated by operations.
			bool isSchemaAdministratedByOperations = GetIsEntitySchemaAdministratedByOperations(schemaName);
			if (CurrentUserLoadedOperationRightLevels != null && isSchemaAdministratedByOperations) {
				if (CurrentUserLoadedOperationRightLevels.ContainsKey(schemaName)) {
					// License masking runs on every read, since the map holds rights before
					// license masking.
					return AddlLicRights(schemaName, CurrentUserLoadedOperationRightLevels[schemaName]);
				}
				// A schema missing from the preload is queried alone. With no row, the
				// Can*Everything defaults are stored, so the next call is a cache hit.
				Dictionary<string, SchemaOperationRightLevels> operations = GetEntitySchemaOperationsRightLevels(schemaName);
				if (operations.ContainsKey(schemaName)) {
					CurrentUserLoadedOperationRightLevels.Add(schemaName, operations[schemaName]);
				} else {
					SchemaOperationRightLevels defRights = GetDefOperationRightLevel(isSchemaAdministratedByOperations);
					CurrentUserLoadedOperationRightLevels.Add(schemaName, defRights);
				}
				return AddlLicRights(schemaName, CurrentUserLoadedOperationRightLevels[schemaName]);
			}
			// Schemas not administrated by operations allow everything the license allows.
			if (!isSchemaAdministratedByOperations){
				return AddlLicRights(schemaName, SchemaOperationRightLevels.All);
			}
			// Reached only for administrated schemas when nothing was preloaded.
			return GetDefOperationRightLevel(isSchemaAdministratedByOperations);
		}

		#endregion

		#region SetEntitySchemaOperationRightLevel

		/// <summary>
		/// Устанавливает уровень права администрируемого пользователя или роли на операцию с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaUId">Идентификатор изучаемого объекта.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на операцию с объектом.</param>
		public Guid SetEntitySchemaOperationsRightLevel(Guid adminUnitId, Guid schemaUId, SchemaOperationRightLevels rightLevel) {
			// Writes all four flags through SetOperationsRightLevelInternal, then logs with the
			// row id. The cached rights maps are not cleared here.
			Guid recordId = SetOperationsRightLevelInternal(adminUnitId, schemaUId, rightLevel,
				EntitySchemaOperationsRightSchemaName);
			OperationLogger.Instance.LogEntitySchemaOperationRightEdit(UserConnection, recordId);
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права администрируемого пользователя или роли на операцию с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на операцию с объектом.</param>
		public Guid SetEntitySchemaOperationsRightLevel(Guid adminUnitId, string schemaName, SchemaOperationRightLevels rightLevel) {
			// An unknown name gives Guid.Empty as the schema UId.
			Guid schemaUId = GetEntitySchemaUId(schemaName);
			return SetEntitySchemaOperationsRightLevel(adminUnitId, schemaUId, rightLevel);
		}

		/// <summary>
		/// Устанавливает уровень права администрируемого пользователя или роли на операцию с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Изучаемый объект.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на операцию с объектом.</param>
		public Guid SetEntitySchemaOperationsRightLevel(Guid adminUnitId, EntitySchema schema, SchemaOperationRightLevels rightLevel) {
			return SetEntitySchemaOperationsRightLevel(adminUnitId, schema.UId, rightLevel);
		}

		#endregion

		#region SetEntitySchemaOperationAllowed

		/// <summary>
		/// Возвращает имя схемы с правами на записи для указанной схемы.
		/// </summary>
		/// <param name="sourceSchema">Схема, для которой нужно получить имя схемы прав.</param>
		public virtual string GetRecordRightsSchemaName(string sourceSchema) {
			// Uses the schema's RightSchemaName when the entity manager knows the name, and the
			// default Sys...Right naming otherwise.
			Norlelia.Core.Entities.EntitySchema targetEntitySchemaObject = UserConnection.EntitySchemaManager.FindInstanceByName(sourceSchema);
			if (targetEntitySchemaObject != null) {
				return GetRecordRightsSchemaName(targetEntitySchemaObject);
			}
			return GetRecordRightsSchemaDefName(sourceSchema);
		}

		/// <summary>
		/// Проверяет, что операция с объектом разрешена.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="operation">Операция над объектом.</param>
		public virtual bool GetIsEntitySchemaOperationAllowed(Guid userId, string schemaName,
					SchemaOperationRightLevels operation) {
			// True only when every requested flag is present. Example: asking for CanRead |
			// CanEdit while holding only CanRead gives false.
			return (GetEntitySchemaOperationsRightLevel(userId, schemaName) & operation).Equals(operation);
		}

		/// <summary>
		/// Проверяет, что операция с текущим объектом разрешена.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="operation">Операция над объектом.</param>
		public virtual bool GetIsEntitySchemaOperationAllowed(string schemaName, SchemaOperationRightLevels operation) {
			// Same all-flags rule for the current user. Requesting None always gives true.
			return (GetEntitySchemaOperationsRightLevel(schemaName) & operation).Equals(operation);
		}

		/// <summary>
		/// Устанавливает признак разрешения операции с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaUId">Идентификатор изучаемого объекта.</param>
		/// <param name="operation">Операция с объектом.</param>
		/// <param name="isAllowed">Признак разрешения операции с объектом.</param>
		public Guid SetEntitySchemaOperationAllowed(Guid adminUnitId, Guid schemaUId, SchemaOperationRightLevels operation,
				bool isAllowed) {
			// Changes only the named flags for the unit, then logs the row id.
			Guid recordId = SetOperationAllowedInternal(adminUnitId, schemaUId, operation, isAllowed,
				EntitySchemaOperationsRightSchemaName);
			OperationLogger.Instance.LogEntitySchemaOperationRightEdit(UserConnection, recordId);
			return recordId;
		}

		/// <summary>
		/// Устанавливает признак разрешения операции с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="operation">Операция с объектом.</param>
		/// <param name="isAllowed">Признак разрешения операции с объектом.</param>
		public Guid SetEntitySchemaOperationAllowed(Guid adminUnitId, string schemaName, SchemaOperationRightLevels operation,
				bool isAllowed) {
			// Resolves the name and delegates to the UId overload, which writes and logs.
			Guid schemaUId = GetEntitySchemaUId(schemaName);
			return SetEntitySchemaOperationAllowed(adminUnitId, schemaUId, operation, isAllowed);
		}

		/// <summary>
		/// Устанавливает признак разрешения операции с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Изучаемый объект.</param>
		/// <param name="operation">Операция с объектом.</param>
		/// <param name="isAllowed">Признак разрешения операции с объектом.</param>
		public Guid SetEntitySchemaOperationAllowed(Guid adminUnitId, EntitySchema schema, SchemaOperationRightLevels operation,
			bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schema.UId, operation, isAllowed);
		}

		#endregion

		#region GetIsEntitySchemaReadingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено чтение объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		public bool GetIsEntitySchemaReadingAllowed(Guid userId, string schemaName) {
			// Reads the user's rights through the path that caches per user in the application
			// cache.
			return (GetEntitySchemaOperationsRightLevel(userId, schemaName) & SchemaOperationRightLevels.CanRead)
				.Equals(SchemaOperationRightLevels.CanRead);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено чтение объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public virtual bool GetIsEntitySchemaReadingAllowed(string schemaName) {
			// Unlike the current-user checks for appending, editing and deleting, a denied read is
			// not logged.
			SchemaOperationRightLevels rights = GetEntitySchemaOperationsRightLevel(schemaName);
			return rights.HasFlag(SchemaOperationRightLevels.CanRead);
		}

		#endregion

		#region SetEntitySchemaReadingAllowed

		/// <summary>
		/// Устанавливает признак разрешения на чтение объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="isAllowed">Признак разрешения на чтение объекта.</param>
		public Guid SetEntitySchemaReadingAllowed(Guid adminUnitId, string schemaName, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schemaName, SchemaOperationRightLevels.CanRead, isAllowed);
		}

		/// <summary>
		/// Устанавливает признак разрешения на чтение объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="isAllowed">Признак разрешения на чтение объекта.</param>
		public Guid SetEntitySchemaReadingAllowed(Guid adminUnitId, EntitySchema schema, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schema.UId, SchemaOperationRightLevels.CanRead, isAllowed);
		}

		#endregion

		#region GetIsEntitySchemaAppendingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено добавление объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		public bool GetIsEntitySchemaAppendingAllowed(Guid userId, string schemaName) {
			// Checks the appending flag for another user without logging.
			SchemaOperationRightLevels rights = GetEntitySchemaOperationsRightLevel(userId, schemaName);
			return rights.HasFlag(SchemaOperationRightLevels.CanAppend);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено добавление объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public virtual bool GetIsEntitySchemaAppendingAllowed(string schemaName) {
			// A denied append is logged before false is returned.
			SchemaOperationRightLevels rights = GetEntitySchemaOperationsRightLevel(schemaName);
			var isAppendingAllowed = rights.HasFlag(SchemaOperationRightLevels.CanAppend);
			if (!isAppendingAllowed) {
				OperationLogger.Instance.LogDeniedOperationAppend(UserConnection, schemaName);
			}
			return isAppendingAllowed;
		}


		#endregion

		#region SetEntitySchemaAppendingAllowed

		/// <summary>
		/// Устанавливает признак разрешения на добавление объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="isAllowed">Признак разрешения на добавление объекта.</param>
		public Guid SetEntitySchemaAppendingAllowed(Guid adminUnitId, string schemaName, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schemaName, SchemaOperationRightLevels.CanAppend, isAllowed);
		}

		/// <summary>
		/// Устанавливает признак разрешения на добавление объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="isAllowed">Признак разрешения на добавление объекта.</param>
		public Guid SetEntitySchemaAppendingAllowed(Guid adminUnitId, EntitySchema schema, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schema.UId, SchemaOperationRightLevels.CanAppend, isAllowed);
		}

		#endregion

		#region GetIsEntitySchemaEditingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено редактирование объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		public bool GetIsEntitySchemaEditingAllowed(Guid userId, string schemaName) {
			// Checks the editing flag for another user without logging.
			var rights = GetEntitySchemaOperationsRightLevel(userId, schemaName);
			return rights.HasFlag(SchemaOperationRightLevels.CanEdit);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено редактирование объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public bool GetIsEntitySchemaEditingAllowed(string schemaName) {
			// A denied edit is logged before false is returned.
			var rights = GetEntitySchemaOperationsRightLevel(schemaName);
			var isEditingAllowed = rights.HasFlag(SchemaOperationRightLevels.CanEdit);
			if (!isEditingAllowed) {
				OperationLogger.Instance.LogDeniedOperationEdit(UserConnection, schemaName);
			}
			return isEditingAllowed;
		}

		#endregion

		#region SetEntitySchemaEditingAllowed

		/// <summary>
		/// Устанавливает признак разрешения на редактирование объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="isAllowed">Признак разрешения на редактирование объекта.</param>
		public Guid SetEntitySchemaEditingAllowed(Guid adminUnitId, string schemaName, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schemaName, SchemaOperationRightLevels.CanEdit, isAllowed);
		}

		/// <summary>
		/// Устанавливает признак разрешения на редактирование объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="isAllowed">Признак разрешения на редактирование объекта.</param>
		public Guid SetEntitySchemaEditingAllowed(Guid adminUnitId, EntitySchema schema, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schema.UId, SchemaOperationRightLevels.CanEdit, isAllowed);
		}

		#endregion

		#region GetIsEntitySchemaDeletingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено удаление объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		public bool GetIsEntitySchemaDeletingAllowed(Guid userId, string schemaName) {
			// Checks the deleting flag for another user without logging.
			return (GetEntitySchemaOperationsRightLevel(userId, schemaName) & SchemaOperationRightLevels.CanDelete)
				.Equals(SchemaOperationRightLevels.CanDelete);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено удаление объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		public virtual bool GetIsEntitySchemaDeletingAllowed(string schemaName) {
			// A denied delete is logged before false is returned.
			var isDeletingAllowed = (GetEntitySchemaOperationsRightLevel(schemaName) & SchemaOperationRightLevels.CanDelete)
				.Equals(SchemaOperationRightLevels.CanDelete);
			if (!isDeletingAllowed) {
				OperationLogger.Instance.LogDeniedOperationDelete(UserConnection, schemaName);
			}
			return isDeletingAllowed;
		}

		/// <summary>
		/// Record-level check for the current user: CanDelete must be present. A grant-only right,
		/// CanChangeDeleteRight without CanDelete, gives false.
		/// </summary>
		public bool GetIsEntitySchemaRecordDeletingAllowed(EntitySchema schema, Guid recordId) {
			var rights = GetEntitySchemaRecordRightLevel(schema, recordId);
			return rights.HasFlag(SchemaRecordRightLevels.CanDelete);
		}
		#endregion

		#region SetEntitySchemaDeletingAllowed

		/// <summary>
		/// Устанавливает признак разрешения на удаление объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		/// <param name="isAllowed">Признак разрешения на удаление объекта.</param>
		public Guid SetEntitySchemaDeletingAllowed(Guid adminUnitId, string schemaName, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schemaName, SchemaOperationRightLevels.CanDelete, isAllowed);
		}

		/// <summary>
		/// Устанавливает признак разрешения на удаление объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="isAllowed">Признак разрешения на удаление объекта.</param>
		public Guid SetEntitySchemaDeletingAllowed(Guid adminUnitId, EntitySchema schema, bool isAllowed) {
			return this.SetEntitySchemaOperationAllowed(adminUnitId, schema.UId, SchemaOperationRightLevels.CanDelete, isAllowed);
		}

		#endregion

		#region DeleteEntitySchemaOperationRightLevel

		/// <summary>
		/// Удаляет уровень права администрируемого пользователя или роли на операцию с объектом.
		/// </summary>
		/// <param name="recordId">Идентификатор записи с уровнем прав на операцию с объектом.</param>
		public void DeleteEntitySchemaOperationRightLevel(Guid recordId) {
			// The log call runs before the delete.
			CheckCanExecuteOperation("CanChangeEntitySchemaOperationRightLevel");
			Delete delete = new Delete(UserConnection).From(EntitySchemaOperationsRightSchemaName)
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Delete;
			OperationLogger.Instance.LogEntitySchemaOperationRightDelete(UserConnection, recordId);
			delete.Execute();
		}

		/// <summary>
		/// Удаляет уровень права администрируемого пользователя или роли на операцию с объектом.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя изучаемого объекта.</param>
		public void DeleteEntitySchemaOperationRightLevel(Guid adminUnitId, string schemaName) {
			// Deletes through the private overload, which checks
			// CanChangeEntitySchemaOperationRightLevel, then logs by schema name and unit.
			DeleteEntitySchemaOperationRightLevel(adminUnitId, GetEntitySchemaUId(schemaName));
			OperationLogger.Instance.LogEntitySchemaOperationRightDelete(UserConnection, schemaName, adminUnitId);
		}

		#endregion

		#endregion

		#region Methods: Public, EntitySchemaColumns

		#region GetEntitySchemaColumnRightLevel

		/// <summary>
		/// Возвращает права указанного пользователя на колонку объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		/// <param name="operation">Операция над объектом.</param>
		public virtual Configuration.EntitySchemaColumnRightLevel GetEntitySchemaColumnRightLevel(Guid userId, string schemaName,
					string columnName, SchemaOperationRightLevels operation) {
			// The current user goes through the session-cached overload. For others, the checks
			// run in this order: a denied operation on the schema gives Deny, a schema not
			// administrated by columns gives CanEdit, and only then are column rights read.
			if (userId == _currentUserId) {
				return GetEntitySchemaColumnRightLevel(schemaName, columnName, operation);
			}
			if (!this.GetIsEntitySchemaOperationAllowed(userId, schemaName, operation)) {
				return Configuration.EntitySchemaColumnRightLevel.Deny;
			}
			if (!this.GetIsEntitySchemaAdministratedByColumns(schemaName)) {
				return EntitySchemaColumnRightLevel.CanEdit;
			}
			// Keys of this per-user cache are "Schema.ColumnValueName", while the current-user
			// cache is keyed by column UId.
			string userIdString = userId.ToString();
			_sb.Length = 0;
			_sb.Append(schemaName);
			_sb.Append(".");
			_sb.Append(columnName);
			string schemaColumn = _sb.ToString();

			Dictionary<string, Configuration.EntitySchemaColumnRightLevel> cache = LoadedColumnRightLevels[userIdString]
				as Dictionary<string, Configuration.EntitySchemaColumnRightLevel>;
			// Cache hit: a missing key means Deny, and the Can*Everything raise is applied on
			// every read.
			if (cache != null) {
				EntitySchemaColumnRightLevel result = EntitySchemaColumnRightLevel.Deny;
				if (cache.ContainsKey(schemaColumn)) {
					result = cache[schemaColumn];
				}
				return ApplyEverythingEntitySchemaColumnRightLevel(result, userId);
			}
			// Cache miss: every used column of column-administrated schemas is seeded with CanEdit
			// under its value name.
			cache = new Dictionary<string, Configuration.EntitySchemaColumnRightLevel>();
			foreach (var schemaManagerItem in UserConnection.EntitySchemaManager.GetItems()) {
				if (!GetIsEntitySchemaAdministratedByColumns(schemaManagerItem.Name)) {
					continue;
				}
				var schema = schemaManagerItem.Instance;
				foreach (var column in schema.Columns) {
					if (column.UsageType == EntitySchemaColumnUsageType.None) {
						continue;
					}
					_sb.Length = 0;
					_sb.Append(schema.Name);
					_sb.Append(".");
					_sb.Append(column.ColumnValueName);
					string schemaColumnValue = _sb.ToString();
					cache[schemaColumnValue] = EntitySchemaColumnRightLevel.CanEdit;
					// Lookup columns write the same value-name key a second time.
					if (column.IsLookupType) {
						_sb.Length = 0;
						_sb.Append(schema.Name);
						_sb.Append(".");
						_sb.Append(column.ColumnValueName);
						schemaColumnValue = _sb.ToString();
						cache[schemaColumnValue] = EntitySchemaColumnRightLevel.CanEdit;
					}
				}
			}
			// Same lowest-Position rule per schema and column as the current-user loader, bound to
			// userId.
			Select select = new Select(UserConnection)
					.Column("SubjectSchemaUId").Column("SubjectColumnUId").Column("RightLevel")
					.From("SysEntitySchemaColumnRight")
					.Where()
						.Exists(new Select(UserConnection)
							.Column(Column.Const(1))
							.From("SysAdminUnitInRole")
							.Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(Column.Parameter(userId))
							.And("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual("SysEntitySchemaColumnRight", "SysAdminUnitId"))
						.And("Position")
						.IsEqual(new Select(UserConnection)
						.Column(Func.Min("MinRightPosition", "Position"))
							.From("SysEntitySchemaColumnRight").As("MinRightPosition")
							.Where()
							.Exists(new Select(UserConnection)
									.Column(Column.Const(1))
									.From("SysAdminUnitInRole")
									.Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(Column.Parameter(userId))
									.And("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual("MinRightPosition", "SysAdminUnitId"))
								.And("MinRightPosition", "SubjectSchemaUId").IsEqual("SysEntitySchemaColumnRight", "SubjectSchemaUId")
								.And("MinRightPosition", "SubjectColumnUId").IsEqual("SysEntitySchemaColumnRight", "SubjectColumnUId")) as Select;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						var schemaUId = reader.GetColumnValue<Guid>("SubjectSchemaUId");
						string schemaName1 = this.FindEntitySchemaNameByUId(schemaUId);
						// Rights of unknown schemas, and of schemas no longer administrated by
						// columns, are skipped.
						if (string.IsNullOrEmpty(schemaName1) || !GetIsEntitySchemaAdministratedByColumns(schemaUId)) {
							continue;
						}
						_sb.Length = 0;
						_sb.Append(schemaName1);
						_sb.Append(".");
						_sb.Append(GetEntitySchemaColumnValueName(schemaUId, reader.GetColumnValue<Guid>("SubjectColumnUId")));
						string schemaColumnValue = _sb.ToString();
						// Seeded or earlier keys keep their value.
						if (cache.ContainsKey(schemaColumnValue)) {
							continue;
						}
						// Each stored level is raised by userId's Can*Everything operations, at
						// one query per check.
						var rightLevel = (Configuration.EntitySchemaColumnRightLevel)reader.GetColumnValue<int>("RightLevel");
						rightLevel = ApplyEverythingEntitySchemaColumnRightLevel(rightLevel, userId);
						cache[schemaColumnValue] = rightLevel;
					}
				}
			}
			// The map is stored for later calls. This first call returns the stored level without
			// a second raise.
			LoadedColumnRightLevels[userIdString] = cache;
			if (cache.ContainsKey(schemaColumn)) {
				return cache[schemaColumn];
			}
			return Configuration.EntitySchemaColumnRightLevel.Deny;
		}

		/// <summary>
		/// Возвращает права текущего пользователя на колонку объекта.
		/// </summary>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		/// <param name="operation">Операция над объектом.</param>
		public virtual Configuration.EntitySchemaColumnRightLevel GetEntitySchemaColumnRightLevel(string schemaName,
					string columnName, SchemaOperationRightLevels operation) {
			// Same order of checks as the user overload: a denied operation gives Deny, and a
			// schema not administrated by columns gives CanEdit.
			if (!this.GetIsEntitySchemaOperationAllowed(schemaName, operation)) {
				return Configuration.EntitySchemaColumnRightLevel.Deny;
			}
			if (!this.GetIsEntitySchemaAdministratedByColumns(schemaName)) {
				return EntitySchemaColumnRightLevel.CanEdit;
			}
			// The key uses the column UId, as built by GetEntitySchemaColumnRightIndexName.
			Guid columnUId = GetEntitySchemaColumnUId(schemaName, columnName);
			string schemaColumn = GetEntitySchemaColumnRightIndexName(schemaName, columnUId);
			Dictionary<string, Configuration.EntitySchemaColumnRightLevel> cache = CurrentUserLoadedColumnRightLevels;
			// A loaded map is reused: a missing key means Deny before the Can*Everything raise.
			if (cache != null) {
				EntitySchemaColumnRightLevel result = EntitySchemaColumnRightLevel.Deny;
				if (cache.ContainsKey(schemaColumn)) {
					result = cache[schemaColumn];
				}
				return ApplyEverythingEntitySchemaColumnRightLevel(result);
			} else {
				// The first use in the session loads every column right at once and stores the map
				// until ClearColumnRightsCache.
				CurrentUserLoadedColumnRightLevels = GetEntitySchemaColumnsRightLevels();
				Configuration.EntitySchemaColumnRightLevel result = EntitySchemaColumnRightLevel.Deny;
				if (CurrentUserLoadedColumnRightLevels.ContainsKey(schemaColumn)) {
					result = CurrentUserLoadedColumnRightLevels[schemaColumn];
				}
				return ApplyEverythingEntitySchemaColumnRightLevel(result);
			}
		}

		/// <summary>
		/// Возвращает права текущего пользователя на колонку объекта.
		/// </summary>
		/// <param name="schemaUId">Идентификатор схемы объекта.</param>
		/// <param name="columnUId">Идентификатор колонки.</param>
		/// <param name="operation">Операция над объектом.</param>
		public virtual Configuration.EntitySchemaColumnRightLevel GetEntitySchemaColumnRightLevel(Guid schemaUId,
					Guid columnUId, SchemaOperationRightLevels operation) {
			// Resolves names from the UIds and reuses the name-based path. An unknown column
			// passes its UId string on as the column name.
			var schemaName = this.FindEntitySchemaNameByUId(schemaUId);
			var columnName = this.GetEntitySchemaColumnValueName(schemaUId, columnUId);
			return GetEntitySchemaColumnRightLevel(schemaName, columnName, operation);
		}

		#endregion

		#region SetEntitySchemaColumnRightLevel

		/// <summary>
		/// Устанавливает уровень права на колонку объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		/// <param name="rightLevel">Уровень прав</param>
		public Guid SetEntitySchemaColumnRightLevel(Guid adminUnitId, string schemaName, string columnName,
				Configuration.EntitySchemaColumnRightLevel rightLevel) {
			// Resolves names to UIds; unknown names give Guid.Empty, which is passed on unchanged.
			Guid schemaUId = GetEntitySchemaUId(schemaName);
			Guid columnUId = GetEntitySchemaColumnUId(schemaName, columnName);
			return SetEntitySchemaColumnRightLevel(adminUnitId, schemaUId, columnUId, rightLevel);
		}

		/// <summary>
		/// Устанавливает уровень права на колонку объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaUId">Идентификатор изучаемой схемы.</param>
		/// <param name="columnUId">Идентификатор изучаемой колонки.</param>
		/// <param name="rightLevel">Уровень прав</param>
		public Guid SetEntitySchemaColumnRightLevel(Guid adminUnitId, Guid schemaUId, Guid columnUId,
				Configuration.EntitySchemaColumnRightLevel rightLevel) {
			// Requires CanChangeEntitySchemaColumnRightLevel, then updates the unit's row for the
			// column or inserts and positions a new one. The cached column rights are not cleared
			// here.
			CheckCanExecuteOperation("CanChangeEntitySchemaColumnRightLevel");
			string schemaName = GetEntitySchemaName(schemaUId);
			string columnName = GetEntitySchemaColumnValueName(schemaUId, columnUId);
			// Deny can always be granted. Any other level may not exceed the granter's own level,
			// checked for read when granting CanRead and for edit otherwise. Example: a user with
			// CanRead on a column may grant CanRead or Deny but not CanEdit.
			if (rightLevel != EntitySchemaColumnRightLevel.Deny) {
				var operation = rightLevel == EntitySchemaColumnRightLevel.CanRead
					? SchemaOperationRightLevels.CanRead
					: SchemaOperationRightLevels.CanEdit;
				var maxExistingRightLevel = this.GetEntitySchemaColumnRightLevel(schemaName, columnName, operation);
				if (maxExistingRightLevel < rightLevel) {
					throw new System.Security.SecurityException(string.Format(
						new LocalizableString("Norlelia.Core",
							"DBSecurityEngine.Exception.NoDistributingMoreRightsFor.ColumnThanYouHave"),
						schemaName + "." + columnName));
				}
			}
			// Upsert keyed by schema, column and unit; only the first matching row is used.
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysEntitySchemaColumnRight")
					.Where("SubjectSchemaUId")
					.IsEqual(Column.Parameter(schemaUId))
					.And("SubjectColumnUId")
					.IsEqual(Column.Parameter(columnUId))
					.And("SysAdminUnitId")
					.IsEqual(Column.Parameter(adminUnitId)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			// An existing row changes only RightLevel and the Modified* columns, and keeps its
			// Position.
			if (!recordId.Equals(Guid.Empty)) {
				Update update = new Update(UserConnection, "SysEntitySchemaColumnRight")
						.Set("ModifiedOn", Column.Parameter(DateTime.Now, "DateTime"))
						.Set("ModifiedById", Column.Parameter(_currentUserId))
						.Set("RightLevel", Column.Parameter(rightLevel))
						.Where("Id").IsEqual(Column.Parameter(recordId)) as Update;
				update.Execute();
				OperationLogger.Instance.LogEntitySchemaColumnRightEdit(UserConnection, recordId);
				return recordId;
			}
			// A new row gets a new Id, the current user as creator, and Position 0 until the
			// procedure runs.
			recordId = Guid.NewGuid();
			QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
			QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
			Insert insert = new Insert(UserConnection)
					.Into("SysEntitySchemaColumnRight")
					.Set("Id", Column.Parameter(recordId))
					.Set("CreatedOn", nowParameter)
					.Set("CreatedById", currentUserIdParameter)
					.Set("ModifiedOn", nowParameter)
					.Set("ModifiedById", currentUserIdParameter)
					.Set("SubjectSchemaUId", Column.Parameter(schemaUId))
					.Set("SubjectColumnUId", Column.Parameter(columnUId))
					.Set("SysAdminUnitId", Column.Parameter(adminUnitId))
					.Set("RightLevel", Column.Parameter(rightLevel))
					.Set("Position", Column.Parameter(0));
			// The procedure is called for the new row with SubjectSchemaUId and SubjectColumnUId
			// as grouping columns, inside the insert's transaction.
			StoredProcedure procedure = new StoredProcedure(UserConnection, "tsp_SetRecordPosition")
					.WithParameter("TableName", "SysEntitySchemaColumnRight")
					.WithParameter("PrimaryColumnName", "Id")
					.WithParameter("PrimaryColumnValue", recordId)
					.WithParameter("GrouppingColumnNames", "SubjectSchemaUId, SubjectColumnUId")
					.WithParameter("Position", 0) as StoredProcedure;
			procedure.PackageName = this.UserConnection.DBEngine.SystemPackageName;

			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				insert.Execute(dbExecutor);
				procedure.Execute(dbExecutor);
				dbExecutor.CommitTransaction();
				// Logged inside the using block, after the commit.
				OperationLogger.Instance.LogEntitySchemaColumnRightEdit(UserConnection, recordId);
			}
			return recordId;
		}


		#endregion

		#region DeleteEntitySchemaColumnRightLevel

		/// <summary>
		/// Удаляет уровень права на колонку объекта.
		/// </summary>
		/// <param name="recordId">Идентификатор записи с уровнем прав на колонку объекта.</param>
		public void DeleteEntitySchemaColumnRightLevel(Guid recordId) {
			// The log call runs before the delete.
			CheckCanExecuteOperation("CanChangeEntitySchemaColumnRightLevel");
			Delete delete = new Delete(UserConnection).From("SysEntitySchemaColumnRight")
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Delete;
			OperationLogger.Instance.LogEntitySchemaColumnRightDelete(UserConnection, recordId);
			delete.Execute();
		}

		/// <summary>
		/// Удаляет уровень права на колонку объекта.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public void DeleteEntitySchemaColumnRightLevel(Guid adminUnitId, string schemaName, string columnName) {
			// Deletes every row of the unit for the schema and column resolved from the names,
			// then logs by names.
			CheckCanExecuteOperation("CanChangeEntitySchemaColumnRightLevel");
			Delete delete = new Delete(UserConnection)
					.From("SysEntitySchemaColumnRight")
					.Where("SysAdminUnitId").IsEqual(Column.Parameter(adminUnitId))
					.And("SubjectSchemaUId").IsEqual(Column.Parameter(GetEntitySchemaUId(schemaName)))
					.And("SubjectColumnUId").IsEqual(Column.Parameter(GetEntitySchemaColumnUId(schemaName, columnName))) as Delete;
			delete.Execute();
			OperationLogger.Instance.LogEntitySchemaColumnRightDelete(UserConnection, adminUnitId, schemaName, columnName);
		}

		#endregion

		#region GetIsEntitySchemaColumnReadingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено чтение указанной колонки объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public bool GetIsEntitySchemaColumnReadingAllowed(Guid userId, string schemaName, string columnName) {
			// Reading is allowed at any level other than Deny.
			return !GetEntitySchemaColumnRightLevel(userId, schemaName, columnName, SchemaOperationRightLevels.CanRead)
				.Equals(EntitySchemaColumnRightLevel.Deny);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено чтение указанной колонки объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public bool GetIsEntitySchemaColumnReadingAllowed(string schemaName, string columnName) {
			// Same rule for the current user, through the session-cached column rights.
			return !GetEntitySchemaColumnRightLevel(schemaName, columnName, SchemaOperationRightLevels.CanRead)
				.Equals(EntitySchemaColumnRightLevel.Deny);
		}

		#endregion

		#region GetIsEntitySchemaColumnAppendingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено добавление записей указанной колонки объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public bool GetIsEntitySchemaColumnAppendingAllowed(Guid userId, string schemaName, string columnName) {
			// Appending needs exactly CanEdit; CanRead is not enough.
			return GetEntitySchemaColumnRightLevel(userId, schemaName, columnName, SchemaOperationRightLevels.CanAppend)
				.Equals(EntitySchemaColumnRightLevel.CanEdit);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено добавление записей указанной колонки объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public bool GetIsEntitySchemaColumnAppendingAllowed(string schemaName, string columnName) {
			return GetEntitySchemaColumnRightLevel(schemaName, columnName, SchemaOperationRightLevels.CanAppend)
				.Equals(EntitySchemaColumnRightLevel.CanEdit);
		}

		#endregion

		#region GetIsEntitySchemaColumnEditingAllowed

		/// <summary>
		/// Проверяет, что указанному пользователю разрешено редактирование записей указанной колонки объекта.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public bool GetIsEntitySchemaColumnEditingAllowed(Guid userId, string schemaName, string columnName) {
			// Editing needs exactly CanEdit.
			return GetEntitySchemaColumnRightLevel(userId, schemaName, columnName, SchemaOperationRightLevels.CanEdit)
				.Equals(EntitySchemaColumnRightLevel.CanEdit);
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено редактирование записей указанной колонки объекта.
		/// </summary>
		/// <param name="schemaName">Имя объекта.</param>
		/// <param name="columnName">Имя колонки.</param>
		public bool GetIsEntitySchemaColumnEditingAllowed(string schemaName, string columnName) {
			return GetEntitySchemaColumnRightLevel(schemaName, columnName, SchemaOperationRightLevels.CanEdit)
				.Equals(EntitySchemaColumnRightLevel.CanEdit);
		}

		#endregion

		#endregion

		#region Methods: Public, EntitySchemaRecordDef

		#region SetEntitySchemaRecordDefRightLevel

		/// <summary>
		/// Устанавливает уровень права указанного пользователя на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="authorId">Идентификатор автора.</param>
		/// <param name="granteeId">Идентификатор подлежащего.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="rightLevel">Уровень прав</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		[Obsolete("Используйте перегрузку метода с параметром Guid schemaUId. Текущий метод будет удален CR200454")]
		public Guid SetEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, string schemaName,
					SchemaRecordRightLevels rightLevel, bool useDenyRecordRights = true) {
			// Looks for any default row of the author, grantee and schema, whatever its operation.
			// Finding one sends every operation through the per-operation overload, which decides
			// between update and insert row by row. Returns the Delete row's id.
			CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysEntitySchemaRecordDefRight")
					.Where("SubjectSchemaUId").IsEqual(Column.Parameter(GetEntitySchemaUId(schemaName)))
					.And("AuthorSysAdminUnitId").IsEqual(Column.Parameter(authorId))
					.And("GranteeSysAdminUnitId").IsEqual(Column.Parameter(granteeId)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			// A grant flag outranks the plain one. Example: CanRead | CanChangeEditRight gives
			// Read Allow, Edit AllowAndGrant and Delete Deny.
			EntitySchemaRecordRightLevel readingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanRead & rightLevel).Equals(SchemaRecordRightLevels.CanRead)) {
				readingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeReadRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeReadRight)) {
				readingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			EntitySchemaRecordRightLevel appendingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanEdit & rightLevel).Equals(SchemaRecordRightLevels.CanEdit)) {
				appendingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeEditRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeEditRight)) {
				appendingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			EntitySchemaRecordRightLevel deletingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanDelete & rightLevel).Equals(SchemaRecordRightLevels.CanDelete)) {
				deletingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeDeleteRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeDeleteRight)) {
				deletingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			// Each operation has its own row, found or inserted (and logged) per operation.
			if (!recordId.Equals(Guid.Empty)) {
				SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schemaName, EntitySchemaRecordRightOperation.Read, readingRightLevel, useDenyRecordRights);
				SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schemaName, EntitySchemaRecordRightOperation.Edit, appendingRightLevel, useDenyRecordRights);
				recordId = SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schemaName, EntitySchemaRecordRightOperation.Delete, deletingRightLevel, useDenyRecordRights);
			} else {
				// With no row at all, three rows are inserted through one reused insert, each in
				// its own transaction, and only the Delete row's id is logged.
				QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
				QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
				Insert insert = new Insert(UserConnection)
						.Into("SysEntitySchemaRecordDefRight")
						.Set("Id", new QueryParameter("Id", null))
						.Set("CreatedOn", nowParameter)
						.Set("CreatedById", currentUserIdParameter)
						.Set("ModifiedOn", nowParameter)
						.Set("ModifiedById", currentUserIdParameter)
						.Set("SubjectSchemaUId", Column.Parameter(GetEntitySchemaUId(schemaName)))
						.Set("AuthorSysAdminUnitId", Column.Parameter(authorId))
						.Set("GranteeSysAdminUnitId", Column.Parameter(granteeId))
						.Set("Position", Column.Parameter(0))
						.Set("Operation", new QueryParameter("Operation", null))
						.Set("RightLevel", new QueryParameter("RightLevel", null));
				insert.InitializeParameters();
				ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation.Read, readingRightLevel, insert, useDenyRecordRights);
				ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation.Edit, appendingRightLevel, insert, useDenyRecordRights);
				recordId = ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation.Delete, deletingRightLevel, insert, useDenyRecordRights);
				OperationLogger.Instance.LogEntitySchemaRecordDefRightEdit(UserConnection, recordId);
			}
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права указанного пользователя на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="authorId">Идентификатор автора.</param>
		/// <param name="granteeId">Идентификатор подлежащего.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="rightLevel">Уровень прав</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		[Obsolete("Используйте перегрузку метода с параметром Guid schemaUId. Текущий метод будет удален CR200454")]
		public Guid SetEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, string schemaName,
					EntitySchemaRecordRightOperation operation, EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true) {
			// Upsert keyed by schema, author, grantee and operation. Both branches log the row id.
			CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysEntitySchemaRecordDefRight")
					.Where("SubjectSchemaUId").IsEqual(Column.Parameter(GetEntitySchemaUId(schemaName)))
					.And("AuthorSysAdminUnitId").IsEqual(Column.Parameter(authorId))
					.And("GranteeSysAdminUnitId").IsEqual(Column.Parameter(granteeId))
					.And("Operation").IsEqual(Column.Parameter(operation)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			// An existing row keeps its Position; only Operation, RightLevel and the Modified*
			// columns change.
			if (!recordId.Equals(Guid.Empty)) {
				ExecuteUpdateRecordDefRights(recordId, operation, rightLevel);
				OperationLogger.Instance.LogEntitySchemaRecordDefRightEdit(UserConnection, recordId);
			} else {

				QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
				QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
				Insert insert = new Insert(UserConnection)
						.Into("SysEntitySchemaRecordDefRight")
						.Set("Id", new QueryParameter("Id", null))
						.Set("CreatedOn", nowParameter)
						.Set("CreatedById", currentUserIdParameter)
						.Set("ModifiedOn", nowParameter)
						.Set("ModifiedById", currentUserIdParameter)
						.Set("SubjectSchemaUId", Column.Parameter(GetEntitySchemaUId(schemaName)))
						.Set("AuthorSysAdminUnitId", Column.Parameter(authorId))
						.Set("GranteeSysAdminUnitId", Column.Parameter(granteeId))
						.Set("Position", Column.Parameter(0))
						.Set("Operation", new QueryParameter("Operation", null))
						.Set("RightLevel", new QueryParameter("RightLevel", null));
				insert.InitializeParameters();
				recordId = ExecuteInsertRecordDefRights(operation, rightLevel, insert, useDenyRecordRights);
				OperationLogger.Instance.LogEntitySchemaRecordDefRightEdit(UserConnection, recordId);
			}
			return recordId;
		}

		/// <summary>
		/// Same upsert as the name-based overload, keyed by schema UId. Position starts at 0, and
		/// tsp_SetRecordPosition runs only when useDenyRecordRights is true.
		/// </summary>
		public Guid SetEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, Guid schemaUId,
					EntitySchemaRecordRightOperation operation, EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true) {
			CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysEntitySchemaRecordDefRight")
					.Where("SubjectSchemaUId").IsEqual(Column.Parameter(schemaUId))
					.And("AuthorSysAdminUnitId").IsEqual(Column.Parameter(authorId))
					.And("GranteeSysAdminUnitId").IsEqual(Column.Parameter(granteeId))
					.And("Operation").IsEqual(Column.Parameter(operation)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			if (!recordId.Equals(Guid.Empty)) {
				ExecuteUpdateRecordDefRights(recordId, operation, rightLevel);
				OperationLogger.Instance.LogEntitySchemaRecordDefRightEdit(UserConnection, recordId);
			} else {

				QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
				QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
				Insert insert = new Insert(UserConnection)
						.Into("SysEntitySchemaRecordDefRight")
						.Set("Id", new QueryParameter("Id", null))
						.Set("CreatedOn", nowParameter)
						.Set("CreatedById", currentUserIdParameter)
						.Set("ModifiedOn", nowParameter)
						.Set("ModifiedById", currentUserIdParameter)
						.Set("SubjectSchemaUId", Column.Parameter(schemaUId))
						.Set("AuthorSysAdminUnitId", Column.Parameter(authorId))
						.Set("GranteeSysAdminUnitId", Column.Parameter(granteeId))
						.Set("Position", Column.Parameter(0))
						.Set("Operation", new QueryParameter("Operation", null))
						.Set("RightLevel", new QueryParameter("RightLevel", null));
				insert.InitializeParameters();
				recordId = ExecuteInsertRecordDefRights(operation, rightLevel, insert, useDenyRecordRights);
				OperationLogger.Instance.LogEntitySchemaRecordDefRightEdit(UserConnection, recordId);
			}
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права указанного пользователя на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="authorId">Идентификатор автора.</param>
		/// <param name="granteeId">Идентификатор подлежащего.</param>
		/// <param name="schemaUId">Идентификатор объекта с данными.</param>
		/// <param name="rightLevel">Уровень прав</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, Guid schemaUId,
					SchemaRecordRightLevels rightLevel, bool useDenyRecordRights = true) {
			// Same flow as the name-based flags overload, keyed by schema UId.
			CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysEntitySchemaRecordDefRight")
					.Where("SubjectSchemaUId").IsEqual(Column.Parameter(schemaUId))
					.And("AuthorSysAdminUnitId").IsEqual(Column.Parameter(authorId))
					.And("GranteeSysAdminUnitId").IsEqual(Column.Parameter(granteeId)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			// A grant flag outranks the plain flag for the same operation, so the highest level
			// per operation is kept.
			EntitySchemaRecordRightLevel readingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanRead & rightLevel).Equals(SchemaRecordRightLevels.CanRead)) {
				readingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeReadRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeReadRight)) {
				readingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			EntitySchemaRecordRightLevel appendingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanEdit & rightLevel).Equals(SchemaRecordRightLevels.CanEdit)) {
				appendingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeEditRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeEditRight)) {
				appendingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			EntitySchemaRecordRightLevel deletingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanDelete & rightLevel).Equals(SchemaRecordRightLevels.CanDelete)) {
				deletingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeDeleteRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeDeleteRight)) {
				deletingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			// An existing row for any operation routes all three operations through the
			// per-operation overload.
			if (!recordId.Equals(Guid.Empty)) {
				SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schemaUId, EntitySchemaRecordRightOperation.Read, readingRightLevel, useDenyRecordRights);
				SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schemaUId, EntitySchemaRecordRightOperation.Edit, appendingRightLevel, useDenyRecordRights);
				recordId = SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schemaUId, EntitySchemaRecordRightOperation.Delete, deletingRightLevel, useDenyRecordRights);
			} else {
				QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
				QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
				Insert insert = new Insert(UserConnection)
						.Into("SysEntitySchemaRecordDefRight")
						.Set("Id", new QueryParameter("Id", null))
						.Set("CreatedOn", nowParameter)
						.Set("CreatedById", currentUserIdParameter)
						.Set("ModifiedOn", nowParameter)
						.Set("ModifiedById", currentUserIdParameter)
						.Set("SubjectSchemaUId", Column.Parameter(schemaUId))
						.Set("AuthorSysAdminUnitId", Column.Parameter(authorId))
						.Set("GranteeSysAdminUnitId", Column.Parameter(granteeId))
						.Set("Position", Column.Parameter(0))
						.Set("Operation", new QueryParameter("Operation", null))
						.Set("RightLevel", new QueryParameter("RightLevel", null));
				insert.InitializeParameters();
				ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation.Read, readingRightLevel, insert, useDenyRecordRights);
				ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation.Edit, appendingRightLevel, insert, useDenyRecordRights);
				recordId = ExecuteInsertRecordDefRights(EntitySchemaRecordRightOperation.Delete, deletingRightLevel, insert, useDenyRecordRights);
				OperationLogger.Instance.LogEntitySchemaRecordDefRightEdit(UserConnection, recordId);
			}
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права указанного пользователя на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="authorId">Идентификатор автора.</param>
		/// <param name="granteeId">Идентификатор подлежащего.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="rightlevel">Уровень прав</param>
		public Guid SetEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, EntitySchema schema,
				SchemaRecordRightLevels rightlevel) {
			// Uses the schema's own UseDenyRecordRights setting.
			return this.SetEntitySchemaRecordDefRightLevel(authorId, granteeId, schema.UId, rightlevel, schema.UseDenyRecordRights);
		}

		#endregion

		#region DeleteEntitySchemaRecordDefRightLevel

		/// <summary>
		/// Удаляет уровень права на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="recordId">Идентификатор записи с уровнем прав по умолчанию.</param>
		public void DeleteEntitySchemaRecordDefRightLevel(Guid recordId) {
			// The log call runs before the delete.
			CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
			Delete delete = new Delete(UserConnection).From("SysEntitySchemaRecordDefRight")
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Delete;
			OperationLogger.Instance.LogEntitySchemaRecordDefRightDelete(UserConnection, recordId);
			delete.Execute();
		}

		/// <summary>
		/// Удаляет уровень права на операции над объектом по умолчанию.
		/// </summary>
		/// <param name="authorId">Идентификатор автора.</param>
		/// <param name="granteeId">Идентификатор подлежащего.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		public void DeleteEntitySchemaRecordDefRightLevel(Guid authorId, Guid granteeId, string schemaName) {
			// Deletes through the private overload, which checks
			// CanChangeEntitySchemaRecordDefRight, then logs by grantee and schema name.
			DeleteEntitySchemaRecordDefRightLevel(authorId, granteeId, GetEntitySchemaUId(schemaName));
			OperationLogger.Instance.LogEntitySchemaRecordDefRightDelete(UserConnection, granteeId, schemaName);
		}

		#endregion

		#region GetEntitySchemaRecordRightLevel

		/// <summary>
		/// Возвращает права пользователя на операции над указанной записью.
		/// </summary>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="recordId">Идентификатор записи.</param>
		public virtual SchemaRecordRightLevels GetEntitySchemaRecordRightLevel(Guid userId, string schemaName, Guid recordId) {
			// The current user goes through the overload that honours the schema's
			// UseDenyRecordRights. Other users always go through the lowest-Position rule below.
			if (userId == _currentUserId) {
				return this.GetEntitySchemaRecordRightLevel(schemaName, recordId);
			}
			// Rights of a one-to-one child schema live on its parent schema.
			schemaName = GetEntitySchemaNameAdministratedByRecords(schemaName);
			if (!this.GetIsEntitySchemaAdministratedByRecordsInternal(schemaName)) {
				return SchemaRecordRightLevels.CanRead | SchemaRecordRightLevels.CanEdit | SchemaRecordRightLevels.CanDelete;
			}
			// Checked for userId by a database query, not from the session map.
			if (this.GetCanExecuteOperation("CanChangeEntitySchemaRecordRight", userId)) {
				return SchemaRecordRightLevels.All;
			}
			// Same lowest-Position query as the deny-aware current-user variant, bound to userId.
			string recordRightsSchemaName = this.GetRecordRightsSchemaName(schemaName);
			Select levelSelect = new Select(UserConnection)
					.Column("Operation")
					.Column("RightLevel")
					.From(recordRightsSchemaName)
					.Where().Exists(new Select(UserConnection)
						.Column(Column.Const(1))
						.From("SysAdminUnitInRole")
						.Where("SysAdminUnitInRole", "SysAdminUnitId")
						.IsEqual(Column.Parameter(userId))
						.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
						.IsEqual(recordRightsSchemaName, "SysAdminUnitId"))
					.And("RecordId").IsEqual(Column.Parameter(recordId))
					.And("Position").IsEqual(new Select(UserConnection)
						.Column(Func.Min("MinRightPosition", "Position"))
						.From(recordRightsSchemaName).As("MinRightPosition")
						.Where().Exists(new Select(UserConnection).Column(Column.Const(1))
								.From("SysAdminUnitInRole")
								.Where("SysAdminUnitInRole", "SysAdminUnitId")
								.IsEqual(Column.Parameter(userId))
								.And("SysAdminUnitInRole", "SysAdminUnitRoleId")
								.IsEqual("MinRightPosition", "SysAdminUnitId"))
								.And("MinRightPosition", "RecordId")
								.IsEqual(Column.Parameter(recordId))
								.And(recordRightsSchemaName, "Operation")
								.IsEqual("MinRightPosition", "Operation")) as Select;
			// userId's Can*Everything operations add base flags before any row is read.
			SchemaRecordRightLevels result = SchemaRecordRightLevels.None;
			if (GetCanExecuteOperation("CanSelectEverything", userId)) {
				result |= SchemaRecordRightLevels.CanRead;
			}
			if (GetCanExecuteOperation("CanUpdateEverything", userId)) {
				result |= SchemaRecordRightLevels.CanEdit;
			}
			if (GetCanExecuteOperation("CanDeleteEverything", userId)) {
				result |= SchemaRecordRightLevels.CanDelete;
			}
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = levelSelect.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						int rightLevel = reader.GetColumnValue<int>("RightLevel");
						// Same mapping as GetSchemaRecordRightLevel: Allow adds the plain flag,
						// AllowAndGrant only the grant flag.
						switch (reader.GetColumnValue<int>("Operation")) {
							case (int)EntitySchemaRecordRightOperation.Read: {
									switch (rightLevel) {
										case (int)EntitySchemaRecordRightLevel.Allow: {
												result |= SchemaRecordRightLevels.CanRead;
											} break;
										case (int)EntitySchemaRecordRightLevel.AllowAndGrant: {
												result |= SchemaRecordRightLevels.CanChangeReadRight;
											} break;
									}
								} break;
							case (int)EntitySchemaRecordRightOperation.Edit: {
									switch (rightLevel) {
										case (int)EntitySchemaRecordRightLevel.Allow: {
												result |= SchemaRecordRightLevels.CanEdit;
											} break;
										case (int)EntitySchemaRecordRightLevel.AllowAndGrant: {
												result |= SchemaRecordRightLevels.CanChangeEditRight;
											} break;
									}
								} break;
							case (int)EntitySchemaRecordRightOperation.Delete: {
									switch (rightLevel) {
										case (int)EntitySchemaRecordRightLevel.Allow: {
												result |= SchemaRecordRightLevels.CanDelete;
											} break;
										case (int)EntitySchemaRecordRightLevel.AllowAndGrant: {
												result |= SchemaRecordRightLevels.CanChangeDeleteRight;
											} break;
									}
								} break;
						}
					}
				}
			}
			return result;
		}

		public SchemaRecordRightLevels GetEntitySchemaRecordRightLevel(Guid userId, EntitySchema schema, Guid recordId) {
			return this.GetEntitySchemaRecordRightLevel(userId, schema.Name, recordId);
		}

		/// <summary>
		/// Возвращает права текущего пользователя на операции над указанной записью.
		/// </summary>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="recordId">Идентификатор записи.</param>
		public virtual SchemaRecordRightLevels GetEntitySchemaRecordRightLevel(string schemaName, Guid recordId) {
			// Resolves the schema whose record rights apply. Schemas not administrated by records
			// give CanRead, CanEdit and CanDelete without grant flags, and
			// CanChangeEntitySchemaRecordRight gives All.
			schemaName = GetEntitySchemaNameAdministratedByRecords(schemaName);
			if (!this.GetIsEntitySchemaAdministratedByRecordsInternal(schemaName)) {
				return SchemaRecordRightLevels.CanRead | SchemaRecordRightLevels.CanEdit | SchemaRecordRightLevels.CanDelete;
			}
			if (this.GetCanExecuteOperation("CanChangeEntitySchemaRecordRight")) {
				return SchemaRecordRightLevels.All;
			}
			// The deny-aware or the max-level query is picked by the resolved schema's
			// UseDenyRecordRights.
			var schemaNameAdministratedByRecords = UserConnection.EntitySchemaManager.GetItemByName(schemaName).ForceGetInstance();
			return schemaNameAdministratedByRecords.UseDenyRecordRights
					? GetEntitySchemaRecordRightLevelUseDenyRecordRights(schemaName, recordId)
					: GetEntitySchemaRecordRightLevelWithoutDenyRecordRights(schemaName, recordId);
		}

		public SchemaRecordRightLevels GetEntitySchemaRecordRightLevel(EntitySchema schema, Guid recordId) {
			return this.GetEntitySchemaRecordRightLevel(schema.Name, recordId);
		}

		#endregion

		#region SetEntitySchemaRecordRightLevel

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на операции над записью.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				SchemaRecordRightLevels rightLevel, bool useDenyRecordRights = true) {
			// Unless the current user may run CanChangeEntitySchemaRecordRight, they must hold at
			// least one grant flag on the record. Each per-operation call below also checks its
			// own grant flag, so a user who may grant only Read has the Read row written before
			// the Edit call throws.
			schemaName = this.GetEntitySchemaNameAdministratedByRecords(schemaName);
			if (!this.GetCanExecuteOperation("CanChangeEntitySchemaRecordRight")) {
				SchemaRecordRightLevels existingRights = this.GetEntitySchemaRecordRightLevel(schemaName, administratedRecordId);
				if (!(existingRights & SchemaRecordRightLevels.CanChangeReadRight).Equals(SchemaRecordRightLevels.CanChangeReadRight)
						&& !(existingRights & SchemaRecordRightLevels.CanChangeEditRight).Equals(SchemaRecordRightLevels.CanChangeEditRight)
						&& !(existingRights & SchemaRecordRightLevels.CanChangeDeleteRight).Equals(SchemaRecordRightLevels.CanChangeDeleteRight)) {
					throw new System.Security.SecurityException(string.Format(
						new LocalizableString("Norlelia.Core",
							"DBSecurityEngine.Exception.NoDistributingMoreRightsFor.RecordThanYouHave"), schemaName));
				}
			}
			// Flags become one level per operation, a grant flag outranking the plain flag.
			EntitySchemaRecordRightLevel readingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanRead & rightLevel).Equals(SchemaRecordRightLevels.CanRead)) {
				readingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeReadRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeReadRight)) {
				readingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			EntitySchemaRecordRightLevel appendingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanEdit & rightLevel).Equals(SchemaRecordRightLevels.CanEdit)) {
				appendingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeEditRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeEditRight)) {
				appendingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			EntitySchemaRecordRightLevel deletingRightLevel = EntitySchemaRecordRightLevel.Deny;
			if ((SchemaRecordRightLevels.CanDelete & rightLevel).Equals(SchemaRecordRightLevels.CanDelete)) {
				deletingRightLevel = EntitySchemaRecordRightLevel.Allow;
			}
			if ((SchemaRecordRightLevels.CanChangeDeleteRight & rightLevel).Equals(SchemaRecordRightLevels.CanChangeDeleteRight)) {
				deletingRightLevel = EntitySchemaRecordRightLevel.AllowAndGrant;
			}
			// All three calls pass Guid.Empty as the source, so SourceId is written as NULL. The
			// Read row's id is returned.
			Guid recordId = this.SetEntitySchemaRecordRightLevel(adminUnitId, schemaName, administratedRecordId, EntitySchemaRecordRightOperation.Read,
					readingRightLevel, Guid.Empty, useDenyRecordRights);
			this.SetEntitySchemaRecordRightLevel(adminUnitId, schemaName, administratedRecordId, EntitySchemaRecordRightOperation.Edit,
					appendingRightLevel, Guid.Empty, useDenyRecordRights);
			this.SetEntitySchemaRecordRightLevel(adminUnitId, schemaName, administratedRecordId, EntitySchemaRecordRightOperation.Delete,
					deletingRightLevel, Guid.Empty, useDenyRecordRights);
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на операции над записью.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				EntitySchemaRecordRightOperation operation, EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true) {
			// Rows written through this overload get the Manual source.
			return this.SetEntitySchemaRecordRightLevel(adminUnitId, schemaName, administratedRecordId, operation, rightLevel, RecordRightSource.Manual, useDenyRecordRights);
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на операции над записью.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				EntitySchemaRecordRightOperation operation, EntitySchemaRecordRightLevel rightLevel,
				Guid sourceId, bool useDenyRecordRights = true) {
			// Writes one operation row: checks grant rights, then updates the row found while
			// ignoring owner-sourced rows, or inserts a new one.
			schemaName = this.GetEntitySchemaNameAdministratedByRecords(schemaName);
			var existingRights = GetEntitySchemaRecordRightLevel(schemaName, administratedRecordId);
			this.CheckCanGrantRecordRight(operation, existingRights, schemaName);
			
			var recordRightsSchemaName = this.GetRecordRightsSchemaName(schemaName);
			// The lookup skips Owner-sourced rows, so setting a right never overwrites an owner
			// row.
			Guid recordId = this.GetEntitySchemaRecordRightLevelRecordIdWithOwnerIgnoring(adminUnitId, recordRightsSchemaName, administratedRecordId,
					operation);
			if (!recordId.Equals(Guid.Empty)) {
				// RecordRightUpdate is built on first read here, which
				// ExecuteUpdateEntitySchemaRecordRightLevel relies on.
				RecordRightUpdate.Source = new ModifyQuerySource(recordRightsSchemaName);
				RecordRightUpdate.Parameters.GetByName("RecordId").Value = recordId;
				// An empty source id is stored as NULL.
				if (!sourceId.IsEmpty()) {
					RecordRightUpdate.Parameters.GetByName("SourceId").Value = sourceId;
				} else {
					RecordRightUpdate.Parameters.GetByName("SourceId").Value = null;
				}
				ExecuteUpdateEntitySchemaRecordRightLevel(operation, rightLevel);
				return recordId;
			}
			// Insert path: the cached insert is retargeted and filled. The id returned is the one
			// generated inside ExecuteInsertEntitySchemaRecordRightLevel, which overwrites the Id
			// parameter.
			recordId = Guid.NewGuid();
			Insert insert = this.GetRecordRightInsert(recordRightsSchemaName);
			insert.Parameters.GetByName("Id").Value = recordId;
			insert.Parameters.GetByName("RecordId").Value = administratedRecordId;
			insert.Parameters.GetByName("SysAdminUnitId").Value = adminUnitId;
			var contactId = this.UserConnection.CurrentUser.ContactId;
			insert.Parameters.GetByName("CreatedById").Value = contactId;
			insert.Parameters.GetByName("ModifiedById").Value = contactId;
			if (!sourceId.IsEmpty()) {
				insert.Parameters.GetByName("SourceId").Value = sourceId;
			} else {
				insert.Parameters.GetByName("SourceId").Value = null;
			}
			// Positioned by tsp_SetRecordPosition only when useDenyRecordRights is true.
			recordId = this.ExecuteInsertEntitySchemaRecordRightLevel(operation, rightLevel, insert, recordRightsSchemaName, useDenyRecordRights);
			return recordId;
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на операции над записью.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на все операции над записью.</param>
		public Guid SetEntitySchemaRecordRightLevel(Guid adminUnitId, EntitySchema schema, Guid administratedRecordId,
				SchemaRecordRightLevels rightLevel) {
			// Passes no useDenyRecordRights, so the default of true applies, not the schema's
			// setting.
			return this.SetEntitySchemaRecordRightLevel(adminUnitId, schema.Name, administratedRecordId, rightLevel);
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на операции над записью.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		/// <param name="ignoreGrantRecordRight">Признак проверять ли возможность равначения прав.</param>
		public Guid SetEntitySchemaRecordOperationRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				EntitySchemaRecordRightOperation operation, EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true, bool ignoreGrantRecordRight = false) {
			// Writes one operation row. With no row yet, it creates rows for every value of
			// EntitySchemaRecordRightOperation that lacks one. Example, if the enum holds Read,
			// Edit and Delete and no rows exist, setting Edit to Allow: Read Deny, Edit Allow,
			// Delete Deny. Returns the requested row's id.
			schemaName = this.GetEntitySchemaNameAdministratedByRecords(schemaName);
			// With ignoreGrantRecordRight true, no grant check is made.
			if (!ignoreGrantRecordRight) {
				SchemaRecordRightLevels existingRights = this.GetEntitySchemaRecordRightLevel(schemaName, administratedRecordId);
				this.CheckCanGrantRecordRight(operation, existingRights, schemaName);
			}
			string recordRightsSchemaName = this.GetRecordRightsSchemaName(schemaName);
			Guid recordId = GetEntitySchemaRecordRightLevelRecordIdWithOwnerIgnoring(adminUnitId, recordRightsSchemaName, administratedRecordId,
				operation);
			if (!recordId.IsEmpty()) {
				// Only RightLevel changes; the Modified* columns and SourceId stay as they are.
				Update update = new Update(UserConnection, recordRightsSchemaName)
					.Set("RightLevel", Column.Parameter(rightLevel))
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Update;
				update.Execute();
				return recordId;
			}
			// The cached insert is filled once with the record, unit and audit values shared by
			// every row created below.
			Insert insert = this.GetRecordRightInsert(recordRightsSchemaName);
			insert.Parameters.GetByName("RecordId").Value = administratedRecordId;
			insert.Parameters.GetByName("SysAdminUnitId").Value = adminUnitId;
			Guid contactId = this.UserConnection.CurrentUser.ContactId;
			insert.Parameters.GetByName("CreatedById").Value = contactId;
			insert.Parameters.GetByName("ModifiedById").Value = contactId;
			StoredProcedure procedure = null;
			// PrimaryColumnValue is one parameter object, reset to each new row id before the
			// procedure runs.
			QueryParameter idParameter = new QueryParameter { Name = "PrimaryColumnValue" };
			if (useDenyRecordRights) {
				procedure = (new StoredProcedure(UserConnection, "tsp_SetRecordPosition")
						.WithParameter("TableName", recordRightsSchemaName)
						.WithParameter("PrimaryColumnName", "Id")
						.WithParameter(idParameter)
						.WithParameter("GrouppingColumnNames", "RecordId, Operation")
						.WithParameter("Position", 0) as StoredProcedure);
				procedure.PackageName = this.UserConnection.DBEngine.SystemPackageName;
			}
			// Receives the id of the row created for the requested operation.
			Guid result = Guid.Empty;
			QueryParameter rightLevelParameter = insert.Parameters.GetByName("RightLevel");
			// Each operation is looked up again, and one that already has a row is skipped.
			foreach (EntitySchemaRecordRightOperation operation1 in Enum.GetValues(typeof(EntitySchemaRecordRightOperation))) {
				recordId = GetEntitySchemaRecordRightLevelRecordIdWithOwnerIgnoring(adminUnitId, recordRightsSchemaName,
					administratedRecordId, operation1);
				if (!recordId.IsEmpty()) {
					continue;
				}
				recordId = Guid.NewGuid();
				insert.Parameters.GetByName("Id").Value = recordId;
				insert.Parameters.GetByName("Operation").Value = operation1;
				// Only the requested operation gets rightLevel; other new rows get Deny.
				if (operation1 == operation) {
					rightLevelParameter.Value = rightLevel;
					result = recordId;
				} else {
					rightLevelParameter.Value = EntitySchemaRecordRightLevel.Deny;
				}
				if (useDenyRecordRights) {
					idParameter.Value = recordId;
				}
				this.ExecuteSetEntitySchemaRecordOperationRightLevel(insert, procedure);
			}
			return result;
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на операции над записью.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли.</param>
		public Guid SetEntitySchemaRecordOperationRightLevel(Guid adminUnitId, EntitySchema schema, Guid administratedRecordId,
				EntitySchemaRecordRightOperation operation, EntitySchemaRecordRightLevel rightLevel) {
			// Uses the schema's own UseDenyRecordRights and keeps the grant check.
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schema.Name, administratedRecordId,
					operation, rightLevel, schema.UseDenyRecordRights, false);
		}

		#region SetEntitySchemaRecordReadingRightLevel

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на чтение записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на чтение записи.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordReadingRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true) {
			// Read row only, with the grant check.
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schemaName, administratedRecordId, EntitySchemaRecordRightOperation.Read,
					rightLevel, useDenyRecordRights, false);
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на чтение записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на чтение записи.</param>
		public Guid SetEntitySchemaRecordReadingRightLevel(Guid adminUnitId, EntitySchema schema, Guid administratedRecordId,
				EntitySchemaRecordRightLevel rightLevel) {
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schema.Name, administratedRecordId, EntitySchemaRecordRightOperation.Read,
					rightLevel, schema.UseDenyRecordRights, false);
		}

		#endregion

		#region SetEntitySchemaRecordEditingRightLevel

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на редактирование записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на изменение записи.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordEditingRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true) {
			// Edit row only, with the grant check.
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schemaName, administratedRecordId, EntitySchemaRecordRightOperation.Edit,
					rightLevel, useDenyRecordRights, false);
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на редактирование записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на изменение записи.</param>
		public Guid SetEntitySchemaRecordEditingRightLevel(Guid adminUnitId, EntitySchema schema, Guid administratedRecordId,
				EntitySchemaRecordRightLevel rightLevel) {
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schema.Name, administratedRecordId, EntitySchemaRecordRightOperation.Edit,
					rightLevel, schema.UseDenyRecordRights, false);
		}

		#endregion

		#region SetEntitySchemaRecordDeletingRightLevel

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на уделение записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schemaName">Имя схемы объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на удаление записи.</param>
		/// <param name="useDenyRecordRights">Признак использования запрещающих прав на записи.</param>
		public Guid SetEntitySchemaRecordDeletingRightLevel(Guid adminUnitId, string schemaName, Guid administratedRecordId,
				EntitySchemaRecordRightLevel rightLevel, bool useDenyRecordRights = true) {
			// Delete row only, with the grant check.
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schemaName, administratedRecordId,
					EntitySchemaRecordRightOperation.Delete, rightLevel, useDenyRecordRights, false);
		}

		/// <summary>
		/// Устанавливает уровень права пользователя или роли на уделение записи.
		/// </summary>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="schema">Схема объекта.</param>
		/// <param name="administratedRecordId">Администрируемая запись.</param>
		/// <param name="rightLevel">Уровень прав пользователя или роли на удаление записи.</param>
		public Guid SetEntitySchemaRecordDeletingRightLevel(Guid adminUnitId, EntitySchema schema, Guid administratedRecordId,
				EntitySchemaRecordRightLevel rightLevel) {
			return this.SetEntitySchemaRecordOperationRightLevel(adminUnitId, schema.Name, administratedRecordId,
					EntitySchemaRecordRightOperation.Delete, rightLevel, schema.UseDenyRecordRights, false);
		}

		#endregion

		#region DeleteEntitySchemaRecordRightLevel

		/// <summary>
		/// Удаляет запись с уровнем права на операцию над записью.
		/// </summary>
		/// <param name="operation">Операция над записью.</param>
		/// <param name="recordRightsSchemaName">Имя схемы с правами на записи.</param>
		/// <param name="recordRightsRecordId">Идентификатор записи в схеме с правами на записи.</param>
		public void DeleteEntitySchemaRecordRightLevel(EntitySchemaRecordRightOperation operation, string recordRightsSchemaName,
				Guid recordRightsRecordId) {
			// Finds the data record the rights row belongs to, then requires the grant flag for
			// operation on that record before deleting the row by Id.
			Guid recordId = GetRecordIdFromRecordRights(recordRightsRecordId, recordRightsSchemaName);
			// Uses RightOf("Sys") and LeftOf("Right") on the rights table name to get the data
			// schema name for the rights check.
			string schemaName = recordRightsSchemaName.RightOf("Sys").LeftOf("Right");
			SchemaRecordRightLevels existingRights = GetEntitySchemaRecordRightLevel(schemaName, recordId);
			CheckCanGrantRecordRight(operation, existingRights, schemaName);
			Delete delete = new Delete(UserConnection).From(recordRightsSchemaName)
					.Where("Id").IsEqual(Column.Parameter(recordRightsRecordId)) as Delete;
			delete.Execute();
		}

		public void ForceDeleteEntitySchemaRecordRightLevel(Guid adminUnitId, EntitySchemaRecordRightOperation operation,
				string schemaName, Guid recordId) {
			// No permission check and no log: deletes every row of the unit for the record and
			// operation, whatever its source.
			string recordRightsSchemaName = GetRecordRightsSchemaName(schemaName);
			new Delete(UserConnection).From(recordRightsSchemaName)
				.Where("SysAdminUnitId").IsEqual(Column.Parameter(adminUnitId))
				.And("RecordId").IsEqual(Column.Parameter(recordId))
				.And("Operation").IsEqual(Column.Parameter((int)operation)).Execute();
		}

		public void ForceDeleteAllEntitySchemaRecordRightLevel(EntitySchemaRecordRightOperation operation, string schemaName,
				Guid recordId) {
			// Same as ForceDeleteEntitySchemaRecordRightLevel, but for every unit at once.
			string recordRightsSchemaName = GetRecordRightsSchemaName(schemaName);
			new Delete(UserConnection).From(recordRightsSchemaName)
				.Where("RecordId").IsEqual(Column.Parameter(recordId))
				.And("Operation").IsEqual(Column.Parameter((int)operation)).Execute();
		}

		#endregion

		#endregion

		#endregion

		#region Methods: Public, AdminOperationsGrantee

		/// <summary>
		/// Возвращает идентификатор операции по её коду.
		/// </summary>
		/// <param name="code">Код операции.</param>
		public Guid GetAdminOperationId(string code) {
			// Exactly one row is expected. No row throws OperationNotFound and a second row throws
			// DuplicateOperation.
			Select select = new Select(UserConnection)
					.Column("Id")
					.From("SysAdminOperation")
					.Where("Code")
					.IsEqual(Column.Parameter(code)) as Select;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					if (!reader.Read()) {
						throw new System.Security.SecurityException(string.Format(
							new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.Admin.OperationNotFound"), code));
					}
					var result = TypeConverter.DBValueToGuid(reader[0]);
					// A second row for the same code is an error, not ignored.
					if (reader.Read()) {
						throw new System.Security.SecurityException(string.Format(
							new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.Admin.DuplicateOperation"), code));
					}
					return result;
				}
			}
		}

		/// <summary>
		/// Проверяет, что текущему пользователю разрешено изменение прав администратора.
		/// </summary>
		public void CheckCanChangeAdminOperationGrantee() {
			this.CheckCanExecuteOperation("CanChangeAdminOperationGrantee");
		}

		/// <summary>
		/// Устанавливает право администратора.
		/// </summary>
		/// <param name="adminOperationId">Идентификатор операции.</param>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		/// <param name="canExecute">Признак разрешения выполнения операции.</param>
		public virtual Guid SetAdminOperationGrantee(Guid adminOperationId, Guid adminUnitId, bool canExecute) {
			// Upsert keyed by operation and unit. The session map of admin operations is not
			// refreshed here; ClearUserAdministratedOperationsCache does that.
			this.CheckCanChangeAdminOperationGrantee();
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysAdminOperationGrantee")
					.Where("SysAdminOperationId").IsEqual(Column.Parameter(adminOperationId))
					.And("SysAdminUnitId").IsEqual(Column.Parameter(adminUnitId)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			// An existing row changes only CanExecute and the Modified* columns, and keeps its
			// Position.
			if (!recordId.Equals(Guid.Empty)) {
				Update update = new Update(UserConnection, "SysAdminOperationGrantee")
						.Set("ModifiedOn", Column.Parameter(DateTime.Now, "DateTime"))
						.Set("ModifiedById", Column.Parameter(_currentUserId))
						.Set("CanExecute", Column.Parameter(canExecute))
						.Where("Id").IsEqual(Column.Parameter(recordId)) as Update;
				update.Execute();
				OperationLogger.Instance.LogAdminOperationRightChange(UserConnection, recordId, false);
				return recordId;
			}
			// A new row starts at Position 0 and is positioned by the procedure in the same
			// transaction.
			recordId = Guid.NewGuid();
			QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
			QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
			Insert insert = new Insert(UserConnection)
				.Into("SysAdminOperationGrantee")
				.Set("Id", Column.Parameter(recordId))
				.Set("CreatedOn", nowParameter)
				.Set("CreatedById", currentUserIdParameter)
				.Set("ModifiedOn", nowParameter)
				.Set("ModifiedById", currentUserIdParameter)
				.Set("SysAdminOperationId", Column.Parameter(adminOperationId))
				.Set("SysAdminUnitId", Column.Parameter(adminUnitId))
				.Set("CanExecute", Column.Parameter(canExecute))
				.Set("Position", Column.Parameter(0));
			StoredProcedure procedure = this.CreateAdminOperationGranteePositionProcedure(recordId);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				insert.Execute(dbExecutor);
				procedure.Execute(dbExecutor);
				dbExecutor.CommitTransaction();
				OperationLogger.Instance.LogAdminOperationRightChange(UserConnection, recordId, false);
			}
			return recordId;
		}

		#region Deleting Methods

		/// <summary>
		/// Удаляет право администратора.
		/// </summary>
		/// <param name="adminOperationId">Идентификатор операции.</param>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		public void DeleteAdminOperationGrantee(Guid adminOperationId, Guid adminUnitId) {
			this.CheckCanChangeAdminOperationGrantee();
			Delete delete = new Delete(UserConnection)
					.From("SysAdminOperationGrantee")
					.Where("SysAdminOperationId").IsEqual(Column.Parameter(adminOperationId))
					.And("SysAdminUnitId").IsEqual(Column.Parameter(adminUnitId)) as Delete;
			// The log call runs before the delete.
			OperationLogger.Instance.LogAdminOperationRightDelete(UserConnection, adminUnitId, adminOperationId);
			delete.Execute();
		}


		/// <summary>
		/// Удаляет право администратора.
		/// </summary>
		/// <param name="recordId">Идентификатор записи с уровнем прав администратора.</param>
		public void DeleteAdminOperationGrantee(Guid recordId) {
			this.CheckCanChangeAdminOperationGrantee();
			Delete delete = new Delete(UserConnection).From("SysAdminOperationGrantee")
					.Where("Id").IsEqual(Column.Parameter(recordId)) as Delete;
			// The log call runs before the delete.
			OperationLogger.Instance.LogAdminOperationRightDelete(UserConnection, recordId);
			delete.Execute();
		}

		#endregion

		#endregion

		#region Methods: Public, AdminUnitGrantedRight

		/// <summary>
		/// Устанавливает право выдавать права между администрируемыми пользователями и(или) ролями.
		/// </summary>
		/// <param name="grantorAdminUnitId">Администрируемый пользователь или роль, выдающие права.</param>
		/// <param name="granteeAdminUnitId">Администрируемый пользователь или роль, которому выдают права.</param>
		public Guid SetAdminUnitGrantedRight(Guid grantorAdminUnitId, Guid granteeAdminUnitId) {
			// Idempotent: an existing grantor and grantee pair returns its id unchanged.
			this.CheckCanExecuteOperation("CanChangeAdminUnitGrantedRight");
			Select recordSelect = new Select(UserConnection)
					.Column("Id")
					.From("SysAdminUnitGrantedRight")
					.Where("GrantorSysAdminUnitId")
					.IsEqual(Column.Parameter(grantorAdminUnitId))
					.And("GranteeSysAdminUnitId")
					.IsEqual(Column.Parameter(granteeAdminUnitId)) as Select;
			Guid recordId = Guid.Empty;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = recordSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						recordId = UserConnection.DBTypeConverter.DBValueToGuid(reader[0]);
					}
				}
			}
			// A new row is inserted without a Position and without a log entry.
			if (!recordId.Equals(Guid.Empty)) {
				return recordId;
			}
			recordId = Guid.NewGuid();
			QueryParameter nowParameter = new QueryParameter("now", DateTime.Now, "DateTime");
			QueryParameter currentUserIdParameter = new QueryParameter("currentUserId", _currentUserId);
			new Insert(UserConnection)
				.Into("SysAdminUnitGrantedRight")
				.Set("Id", Column.Parameter(recordId))
				.Set("CreatedOn", nowParameter)
				.Set("CreatedById", currentUserIdParameter)
				.Set("ModifiedOn", nowParameter)
				.Set("ModifiedById", currentUserIdParameter)
				.Set("GrantorSysAdminUnitId", Column.Parameter(grantorAdminUnitId))
				.Set("GranteeSysAdminUnitId", Column.Parameter(granteeAdminUnitId)).Execute();
			return recordId;
		}

		#region Deleting Methods

		/// <summary>
		/// Удаляет право выдавать права между администрируемыми пользователями и(или) ролями.
		/// </summary>
		/// <param name="grantorAdminUnitId">Администрируемый пользователь или роль, выдающие права.</param>
		/// <param name="granteeAdminUnitId">Администрируемый пользователь или роль, которому выдают права.</param>
		public void DeleteAdminUnitGrantedRight(Guid grantorAdminUnitId, Guid granteeAdminUnitId) {
			// Deletes without logging.
			this.CheckCanExecuteOperation("CanChangeAdminUnitGrantedRight");
			Delete delete = new Delete(UserConnection)
					.From("SysAdminUnitGrantedRight")
					.Where("GrantorSysAdminUnitId")
					.IsEqual(Column.Parameter(grantorAdminUnitId))
					.And("GranteeSysAdminUnitId")
					.IsEqual(Column.Parameter(granteeAdminUnitId)) as Delete;
			delete.Execute();
		}

		/// <summary>
		/// Удаляет право выдавать права между администрируемыми пользователями и(или) ролями.
		/// </summary>
		/// <param name="recordId">Идентификатор записи с уровнем прав выдачи права.</param>
		public void DeleteAdminUnitGrantedRight(Guid recordId) {
			// Deletes without logging.
			this.CheckCanExecuteOperation("CanChangeAdminUnitGrantedRight");
			Delete delete = new Delete(UserConnection).From("SysAdminUnitGrantedRight")
				.Where("Id").IsEqual(Column.Parameter(recordId)) as Delete;
			delete.Execute();
		}

		#endregion

		#endregion

		#region Methods: Public, SysAdminOperationCheckers

		/// <summary>
		/// Проверяет, что текущий пользователь является менеджером групп.
		/// </summary>
		public bool GetCanManageLicUsers(Guid adminUnitId) {
			// Queries the database for the given unit on every call.
			return this.GetCanExecuteOperationInternal("CanManageLicUsers", adminUnitId);
		}

		/// <summary>
		/// Проверяет, что указанный пользователь обладает правами на операцию.
		/// </summary>
		/// <param name="code">Код операции.</param>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		public virtual bool GetCanExecuteOperation(string code, Guid adminUnitId) {
			// Not cached, unlike the current-user overload: one query per call.
			return GetCanExecuteOperationInternal(code, adminUnitId);
		}

		/// <summary>
		/// Проверяет, что текущий пользователь обладает правами на операцию.
		/// </summary>
		/// <param name="code">Код операции.</param>
		public virtual bool GetCanExecuteOperation(string code) {
			// Answered from the session map, which is loaded when the code is missing. An unknown
			// code throws.
			InitializeCurrentUserAdministratedOperations(code);
			return CurrentUserAdministratedOperations[code];
		}

		/// <summary>
		/// Выполняет проверку, что пользователь обладает правами на операцию.
		/// </summary>
		/// <param name="code">Код операции.</param>
		/// <param name="adminUnitId">Идентификатор администрируемого пользователя или роли.</param>
		public virtual void CheckCanExecuteOperation(string code, Guid adminUnitId) {
			// An empty unit id or the current user goes through the cached current-user check.
			if (adminUnitId.IsEmpty() || adminUnitId == _currentUserId) {
				this.CheckCanExecuteOperation(code);
				return;
			}
			// Same query as GetCanExecuteOperationInternal, read by column index. No row throws
			// OperationNotFound and a false value throws UnitCannotExecuteAdminOperation.
			Select select = GetAdministratedOperationSelect(code, adminUnitId);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						if (!UserConnection.DBTypeConverter.DBValueToBool(reader[0])) {
							throw new System.Security.SecurityException(string.Format(
								new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.Admin.UnitCannotExecuteAdminOperation"),
								code));
						}
					} else {
						throw new System.Security.SecurityException(string.Format(
							new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.Admin.OperationNotFound"), code));
					}
				}
			}
		}

		/// <summary>
		/// Выполняет проверку, что текущий пользователь обладает правами на операцию.
		/// </summary>
		/// <param name="code">Код операции.</param>
		public virtual void CheckCanExecuteOperation(string code) {
			// A false answer is raised as SecurityException with the code.
			if (!this.GetCanExecuteOperation(code)) {
				throw new System.Security.SecurityException(string.Format(
					new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.CurrentUserCannotExecuteAdminOperation"),
					code));
			}
		}

		#endregion

		/// <summary>
		/// Loads rights rows of the record that belong to the given unit's roles, as entities of
		/// the in-memory rights schema. The schema must be administrated by records for
		/// GetRecordRightsSchema to return one.
		/// </summary>
		public Entities.EntityCollection GetContactRecordRightSource(Guid recordId, Guid sysAdminUnitId, string schemaName) {
			var schema = UserConnection.EntitySchemaManager.GetInstanceByName(schemaName);
			var rightSchema = GetRecordRightsSchema(schema);
			var rightSchemaName = GetRecordRightsSchemaName(schemaName);
			var result = new EntityCollection(UserConnection, rightSchema);
			// Top(3) with ascending Position returns the three rows with the lowest positions.
			Select select = new Select(UserConnection).Top(3)
				.Column("Operation").Column("RightLevel").Column("SysAdminUnitId")
				.From(rightSchemaName)
				.Where()
					.Exists(new Select(UserConnection)
					.Column(Column.Const(1))
					.From("SysAdminUnitInRole")
					.Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(Column.Parameter(sysAdminUnitId))
					.And("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual(rightSchemaName, "SysAdminUnitId")	as Select)
					.And("RecordId").IsEqual(Column.Parameter(recordId))
				.OrderBy(OrderDirectionStrict.Ascending, "Position") as Select;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						// Each row is loaded shallowly as an entity, with only the selected
						// columns.
						var entity = rightSchema.CreateEntity(UserConnection);
						entity.LoadShallow(reader);
						result.Add(entity);
					}
				}
			}
			return result;
		}

		public Guid GetSysSSPUserGroupId() {
			// A miss stores Guid.Empty, so a missing SSP group is not looked up again in this
			// session.
			var result = UserConnection.SessionCache["SysSSPUserGroupId"];
			if (result == null) {
				result = Guid.Empty;
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = BaseSSPUserGroupSelect.ExecuteReader(dbExecutor)) {
						if (reader.Read()) {
							result = reader.GetColumnValue<Guid>("Id");
						}
					}
				}
				UserConnection.SessionCache["SysSSPUserGroupId"] = result;
			}
			return (Guid)result;
		}

		public string GetSysSSPUserGroupName() {
			// The name is wrapped in a CacheItem so a missing name, stored as a null Value, is
			// cached and told apart from a cache miss.
			var result = UserConnection.SessionCache["SysSSPUserGroupName"] as CacheItem;
			if (result == null) {
				result = new CacheItem{Value = null};
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader reader = BaseSSPUserGroupSelect.ExecuteReader(dbExecutor)) {
						if (reader.Read()) {
							result.Value = reader.GetColumnValue<string>("Name");
						}
					}
				}
				UserConnection.SessionCache["SysSSPUserGroupName"] = result;
			}
			return result.Value as string;
		}

		/// <summary>
		/// Whether the entity schema is open to portal (SSP) users: its UId is listed in
		/// "SysSSPEntitySchemaAccessList". A name of no schema gives false.
		/// </summary>
		public virtual bool GetIsAvailableOnSsp(string schemaName) {
			EntitySchema schema = UserConnection.EntitySchemaManager.FindInstanceByName(schemaName);
			if (schema == null) {
				return false;
			}
			var select = new Select(UserConnection).Column(Column.Const(1))
				.From("SysSSPEntitySchemaAccessList")
				.Where("EntitySchemaUId").IsEqual(Column.Parameter(schema.UId)) as Select;
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					// Any row means the schema is listed.
					return reader.Read();
				}
			}
		}

		#region Methods: Public, WorkspaceOperations

		/// <summary>
		/// Each of these four checks asks GetCanSetEntitySchemaPropertyToFalse whether the named
		/// extra property may be cleared for the schema.
		/// </summary>
		public bool GetCanSetEntitySchemaNotAdministratedByColumns(Guid schemaUId) {
			return GetCanSetEntitySchemaPropertyToFalse(schemaUId, "AdministratedByColumns");
		}

		public bool GetCanSetEntitySchemaNotAdministratedByOperations(Guid schemaUId) {
			return GetCanSetEntitySchemaPropertyToFalse(schemaUId, "AdministratedByOperations");
		}

		public bool GetCanSetEntitySchemaNotAdministratedByRecords(Guid schemaUId) {
			return GetCanSetEntitySchemaPropertyToFalse(schemaUId, "AdministratedByRecords");
		}

		public bool GetCanSetEntitySchemaNotTrackChangesInDB(Guid schemaUId) {
			return GetCanSetEntitySchemaPropertyToFalse(schemaUId, "IsTrackChangesInDB");
		}

		/// <summary>
		/// Определяет возможность модифицировать элемены пакета.
		/// </summary>
		/// <returns>true - можно.</returns>
		public bool GetCanModifyPackageElement() {
			// Only users with the General connection type who may run CanManageSolution.
			return UserConnection.CurrentUser.ConnectionType == UserType.General
					&& GetCanExecuteOperation("CanManageSolution");
		}
		#endregion

		#endregion
	}
}
