/*
 * Runs and resumes business processes for one user connection and tracks which records processes
 * are waiting on. Live processes are cached per web request and their serialized properties per
 * session, with the database as the last fallback when a process is looked up by id. A waiting
 * element is stored as a listener row tied to a record and change type, mirrored by a bit mask
 * column on the record; callers pass a changed entity to collect those listeners, test their
 * conditions and complete the waiting elements, or to start processes from start events. The
 * caches of status ids and start events are static and shared by every instance. Most
 * collaborators come from a strategy object whose delegates the internal constructors can replace.
 */
namespace Norlelia.Core
{
	using System;
	using System.Data;
	using System.Linq;
	using System.Linq.Expressions;
	using System.IO;
	using System.Web;
	using System.Collections;
	using System.Reflection;
	using System.Globalization;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Resources;

	using global::Common.Logging;
	using Newtonsoft.Json;

	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
    using Norlelia.Core.Store;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process;
	using Norlelia.Core.DcmProcess;
	using DataReader = Norlelia.Common.DataReader;
	using Select = Norlelia.Core.DB.Select;
	using Column = Norlelia.Core.DB.Column;
	using ProcessStatus = Norlelia.Core.Process.ProcessStatus;

	/// <summary>
	/// Process engine.
	/// </summary>
	public sealed class ProcessEngine: IProcessEngine
	{

		#region Constants: Private

		/// <summary>
		/// Key inside a session entry under which the serialized process properties string is kept,
		/// next to the schema UId and schema manager name.
		/// </summary>
		private const string PropertiesDataPropertyName = "HN1";
		/// <summary>
		/// Prefix handed to both key-transforming store proxies created in the public constructor.
		/// </summary>
		private const string ProcessPrefix = "Process_";
		private const string ResourceManagerName = "Norlelia.Core";
		private const string IdParameterName = "Id";
		private const string SysWorkspaceIdParameterName = "SysWorkspaceId";
		private const string SysProcessIdParameterName = "SysProcessId";
		private const string EntityIdParameterName = "EntityId";
		/// <summary>
		/// Data value type name given to the condition and changed-columns parameters of the
		/// listener insert.
		/// </summary>
		private const string MaxSizeTextDataValueTypeName = "MaxSizeText";
		private const string CurrentUserIdParameterName = "CurrentUserId";
		private const string CreatedOnParameterName = "CreatedOn";
		private const string ModifiedByIdParameterName = "ModifiedById";
		private const string EntitySchemaUIdParameterName = "EntitySchemaUId";
		private const string ProcessElementIdParameterName = "ProcessElementId";
		private const string EntityDisplayValueParameterName = "EntityDisplayValue";
		private const string RecordChangeTypeParameterName = "RecordChangeType";
		private const string ConditionDataParameterName = "ConditionData";
		private const string ChangeColumnsParameterName = "ChangeColumns";
		private const string StatusIdParameterName = "StatusId";
		private const string ManagerNameParameterName = "ManagerName";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Message templates for the two reasons CheckCanRunProcessSchema refuses a schema; each is
		/// formatted with the schema id and written at debug level.
		/// </summary>
		private static readonly LocalizableString _processSchemaIsNotActiveMessage =
			new LocalizableString(ResourceManagerName, "ProcessEngine.Exception.ProcessSchemaIsNotActive.ProcessName");

		private static readonly LocalizableString _processSchemaDisabledMessage =
			new LocalizableString(ResourceManagerName, "ProcessEngine.Exception.ProcessSchemaDisabled.ProcessName");

		/// <summary>
		/// Each lock guards the filling or replacement of one of the static caches below.
		/// </summary>
		private static readonly object _processActivityStatusLock = new object();
		private static readonly object _sysEntityPrcStartEventsLock = new object();

		/// <summary>
		/// Static caches shared by every engine instance; volatile so the unlocked first read in
		/// the double-checked getters sees either null or a fully assigned dictionary.
		/// </summary>
		private static volatile Dictionary<ProcessStatus, Guid> _processActivityStatusDictionary;
		private static volatile Dictionary<Guid, List<ProcessSchemaListener>> _sysEntityPrcStartEventsDictionary;

		/// <summary>
		/// Request-scoped store of live Process objects keyed by instance UId; it stays null when
		/// the engine is built through a constructor that takes no user connection.
		/// </summary>
		private readonly IDataStore _activeProcesses;
		/// <summary>
		/// Session-scoped store of dictionaries holding a process's schema UId, manager name and
		/// serialized properties, used to rebuild the process in a later request.
		/// </summary>
		private readonly IDataStore _processPropertiesData;
		/// <summary>
		/// Lazily built parameterized statements reused by every call on this instance; callers
		/// overwrite their parameter values before each execution.
		/// </summary>
		private Select _sysProcessEntityExistsSelect;
		private Select _sysProcessDataSelect;
		private Insert _sysProcessEntityInsert;
		private Insert _sysEntityCommonPrcElInsert;
		private DataValueType _guidDataValueType;
		/// <summary>
		/// Cached UId of the Activity entity schema; Guid.Empty means it has not been looked up
		/// yet.
		/// </summary>
		private Guid _activitySchemaUId = Guid.Empty;
		private IProcessNotificationManager _processNotificationManager;
		/// <summary>
		/// The flag separates a not-yet-read setting from any stored value, including zero.
		/// </summary>
		private bool _isMaxLoopCountInitialized;
		private int _maxLoopCount;
		private static ILog _log;
		/// <summary>
		/// Holds the delegates the engine calls for listeners, completion, runners and
		/// notifications; the private constructor fills defaults and Initialize may overwrite them.
		/// </summary>
		private readonly ProcessEngineStrategy _processEngineStrategy = new ProcessEngineStrategy();

		#endregion

		#region Constructors: Private

		/// <summary>
		/// Wires the default delegates. The lambdas read UserConnection when invoked, not when
		/// created, so they see the connection assigned later by a chained constructor or the
		/// property setter.
		/// </summary>
		private ProcessEngine() {
			_processEngineStrategy.GetProcessActivityStatus = GetProcessActivityStatusDictionary;
			_processEngineStrategy.RemoveProcessListener = RemoveProcessListener;
			_processEngineStrategy.CompleteExecuting = CompleteExecuting;
			_processEngineStrategy.AddProcessListener = AddProcessListenerInternal;
			_processEngineStrategy.CreateProcessExecutor = () => new ProcessExecutor(UserConnection);
			_processEngineStrategy.CreateProcessRunnerFactory = () => new ProcessRunnerFactory(UserConnection);
			// Passed as a method group, so every ProcessServiceProvider access calls GetInstance
			// again.
			_processEngineStrategy.GetProcessServiceProvider = Process.ProcessServiceProvider.GetInstance;
			_processEngineStrategy.CreateDcmRunner = (UserConnection userConnection,
					ProcessRunnerSettings settings) =>
				new DcmRunner(userConnection, settings, ProcessServiceProvider);
			_processEngineStrategy.CreateProcessNotificationManager
				= () => new ProcessNotificationManager(UserConnection);
		}

		/// <summary>
		/// Leaves UserConnection and both stores unset; only non-null delegates of the given
		/// strategy replace the defaults.
		/// </summary>
		internal ProcessEngine(ProcessEngineStrategy processEngineStrategy) : this() {
			Initialize(processEngineStrategy);
		}

		/// <summary>
		/// Builds the stores from the connection first, then overlays non-null delegates of the
		/// given strategy.
		/// </summary>
		internal ProcessEngine(UserConnection userConnection, ProcessEngineStrategy processEngineStrategy)
			: this(userConnection) {
			Initialize(processEngineStrategy);
		}

		/// <summary>
		/// Log is static, so the logger passed here replaces the one used by every ProcessEngine
		/// instance in the application domain.
		/// </summary>
		internal ProcessEngine(UserConnection userConnection, ProcessEngineStrategy processEngineStrategy,
				ILog log)
			: this(userConnection, processEngineStrategy) {
			Log = log;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Both proxies use the same prefix but wrap different stores: RequestData for live objects
		/// and SessionData for serialized properties.
		/// </summary>
		public ProcessEngine(UserConnection userConnection) : this() {
			UserConnection = userConnection;
			_activeProcesses = new DataStoreKeyTransformerProxy(ProcessPrefix) {
				DataStore = userConnection.RequestData
			};
			_processPropertiesData = new DataStoreKeyTransformerProxy(ProcessPrefix) {
				DataStore = userConnection.SessionData
			};
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Created on first use from the logging library unless a logger was injected through the
		/// internal constructor.
		/// </summary>
		private static ILog Log {
			get => _log ?? (_log = LogManager.GetLogger(typeof(ProcessEngine)));
			set => _log = value;
		}

		private IDataStore ActiveProcesses {
			get { return _activeProcesses; }
		}

		private IDataStore ProcessPropertiesData {
			get { return _processPropertiesData; }
		}

		/// <summary>
		/// Each statement getter builds its query once per engine and then hands back the same
		/// instance, parameters included.
		/// </summary>
		private Select SysProcessEntityExistsSelect {
			get {
				if (_sysProcessEntityExistsSelect == null) {
					InitializeSysProcessEntityExistsSelect();
				}
				return _sysProcessEntityExistsSelect;
			}
		}

		private Select SysProcessDataSelect {
			get {
				if (_sysProcessDataSelect == null) {
					InitializeSysProcessDataSelect();
				}
				return _sysProcessDataSelect;
			}
		}

		private Insert SysProcessEntityInsert {
			get {
				if (_sysProcessEntityInsert == null) {
					InitializeSysProcessEntityInsert();
				}
				return _sysProcessEntityInsert;
			}
		}

		private Insert SysEntityCommonPrcElInsert {
			get {
				if (_sysEntityCommonPrcElInsert == null) {
					InitializeSysEntityCommonPrcElInsert();
				}
				return _sysEntityCommonPrcElInsert;
			}
		}

		/// <summary>
		/// Resolved once per instance from the connection's data value type manager and used as the
		/// type of the Guid query parameters built here.
		/// </summary>
		private DataValueType GuidDataValueType {
			get {
				return _guidDataValueType ?? (_guidDataValueType = UserConnection.DataValueTypeManager
					.GetInstanceByName("Guid"));
			}
		}

		/// <summary>
		/// Looked up by schema name on first use; RemoveActivityProcessListener passes it when it
		/// re-adds a listener.
		/// </summary>
		private Guid ActivitySchemaUId {
			get {
				if (_activitySchemaUId.IsEmpty()) {
					ISchemaManagerItem<EntitySchema> activitySchemaManagerItem =
						EntitySchemaManager.GetItemByName("Activity");
					_activitySchemaUId = activitySchemaManagerItem.UId;
				}
				return _activitySchemaUId;
			}
		}

		/// <summary>
		/// Evaluated through the strategy delegate on every access; nothing is cached in the
		/// engine.
		/// </summary>
		private IProcessServiceProvider ProcessServiceProvider {
			get { return _processEngineStrategy.GetProcessServiceProvider(); }
		}

		/// <summary>
		/// A new factory is created on every access with the default delegate.
		/// </summary>
		private IProcessRunnerFactory ProcessRunnerFactory {
			get { return _processEngineStrategy.CreateProcessRunnerFactory(); }
		}

		/// <summary>
		/// Created once per engine through the strategy and reused afterwards.
		/// </summary>
		private IProcessNotificationManager ProcessNotificationManager {
			get {
				return _processNotificationManager
					?? (_processNotificationManager = _processEngineStrategy.CreateProcessNotificationManager());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Table name used by the listener insert, delete and selects in this class.
		/// </summary>
		[Obsolete("7.10.2 | Property will be removed in upcoming builds. Use ProcessEngineConstants." +
			"SysEntityCommonPrcElSchemaName instead.")]
		public static string SysEntityCommonPrcElSchemaName {
			get { return "SysEntityCommonPrcEl"; }
		}

		/// <summary>
		/// Setting code read by GetMaxLoopCount, which passes 100 as the default value.
		/// </summary>
		[Obsolete("7.10.2 | Property will be removed in upcoming builds. Use ProcessEngineConstants." +
			"MaxLoopCountSysSettingsCode instead.")]
		public static string MaxLoopCountSysSettingsCode {
			get { return "MaxProcessLoopCount"; }
		}

		/// <summary>
		/// Column on listened entity tables holding a bit mask of change types that have listener
		/// rows; AddProcessListener ORs bits in and RemoveProcessListener subtracts them.
		/// </summary>
		[Obsolete("7.10.2 | Property will be removed in upcoming builds. Use ProcessEngineConstants." +
			"ProcessListenersColumnName instead.")]
		public string ProcessListenersColumnName {
			get { return "ProcessListeners"; }
		}

		/// <summary>
		/// Schemas, settings and database access all go through this connection; the two stores are
		/// built from it only in the constructor and are not rebuilt if it is reassigned.
		/// </summary>
		public UserConnection UserConnection { get; set; }

		public ProcessSchemaManager ProcessSchemaManager {
			get { return UserConnection.ProcessSchemaManager; }
		}

		public DcmSchemaManager DcmSchemaManager {
			get { return UserConnection.DcmSchemaManager; }
		}

		public EntitySchemaManager EntitySchemaManager {
			get { return UserConnection.EntitySchemaManager; }
		}

		/// <summary>
		/// Read from system settings on first access and cached for the engine's lifetime.
		/// </summary>
		public int MaxLoopCount {
			get {
				if (!_isMaxLoopCountInitialized) {
					_maxLoopCount = GetMaxLoopCount(UserConnection);
					_isMaxLoopCountInitialized = true;
				}
				return _maxLoopCount;
			}
		}

		/// <summary>
		/// Returns a mapping of the process execution status to the unique system identifier of the
		/// corresponding <see cref="Guid"/>.
		/// </summary>
		public Dictionary<ProcessStatus, Guid> ProcessActivityStatus {
			// Double-checked locking: a non-null cached dictionary is returned without locking;
			// otherwise the lock is taken, the cache is checked again, and only the first caller
			// runs the strategy's status query. The result is shared by all instances and is not
			// refreshed here.
			get {
				Dictionary<ProcessStatus, Guid> currentActivityStatusDictionary =
					_processActivityStatusDictionary;
				if (currentActivityStatusDictionary != null) {
					return currentActivityStatusDictionary;
				}
				lock (_processActivityStatusLock) {
					currentActivityStatusDictionary = _processActivityStatusDictionary;
					if (currentActivityStatusDictionary != null) {
						return currentActivityStatusDictionary;
					}
					SetProcessActivityStatusDictionary(_processEngineStrategy.GetProcessActivityStatus());
				}
				return _processActivityStatusDictionary;
			}
		}

		/// <summary>
		/// Built on first access from VwSysEntityPrcStartEvent and shared across instances until
		/// ClearEntityStartSignalCache resets it.
		/// </summary>
		public Dictionary<Guid, List<ProcessSchemaListener>> SysEntityPrcStartEvents {
			get { return GetSysEntityPrcStartEvents(); }
		}

		/// <summary>
		/// Each access creates a new executor through the strategy.
		/// </summary>
		public IProcessExecutor ProcessExecutor => _processEngineStrategy.CreateProcessExecutor();

		/// <summary>
		/// Created on first access and kept for this engine.
		/// </summary>
		private ProcessInteractionManager _interactionManager;
		/// <summary>
		/// Hands the execution data of the elements that wait for the user to the open collectors.
		/// </summary>
		public ProcessInteractionManager InteractionManager =>
			_interactionManager ?? (_interactionManager = new ProcessInteractionManager());

		/// <summary>
		/// Taken from the process service provider on every access.
		/// </summary>
		public IProcessParameterStore ProcessParameterStore => ProcessServiceProvider.FlowEngineStateService;
		#endregion

		#region Methods: Private

        /// <summary>
        /// Collects the UIds of columns whose values changed on the entity; GetIsColumnsChanged
        /// tests listener column lists against this set.
        /// </summary>
        private static HashSet<Guid> GetChangedSchemaColumnUIds(Entity entity) {
			var columnUIds = new HashSet<Guid>();
			foreach (EntityColumnValue entityColumnValue in entity.ColumnValues) {
				if (entityColumnValue.IsChanged) {
					EntitySchemaColumn column = entityColumnValue.Column;
					columnUIds.Add(column.UId);
				}
			}
			return columnUIds;
		}

		/// <summary>
		/// A null or empty column list means the listener reacts to any change. Otherwise the JSON
		/// array of meta paths is resolved to column UIds and the first one found in columnUIds
		/// returns true. Example: a list naming Owner and Status with only Status changed returns
		/// true at Status.
		/// </summary>
		private static bool GetIsColumnsChanged(HashSet<Guid> columnUIds, EntitySchema schema, string changedColumns) {
			if (StringUtilities.IsNullOrEmpty(changedColumns)) {
				return true;
			}
			Dictionary<string, Guid> columns = GetSerializedColumnsInfo(schema, changedColumns);
			foreach (KeyValuePair<string, Guid> column in columns) {
				if (columnUIds.Contains(column.Value)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Deserializes a JSON array of meta paths and maps each distinct path to the UId of the
		/// column it resolves to; repeated paths are skipped so Add does not throw on a duplicate
		/// key. Example: Owner, Owner, Status yields two entries.
		/// </summary>
		private static Dictionary<string, Guid> GetSerializedColumnsInfo(EntitySchema schema, string columns) {
			Collection<string> entityMetaPaths = JsonConvert.DeserializeObject<Collection<string>>(columns);
			var metaPathsUIds = new Dictionary<string, Guid>(entityMetaPaths.Count);
			foreach (string metaPath in entityMetaPaths) {
				if (!metaPathsUIds.ContainsKey(metaPath)) {
					EntitySchemaColumn column = schema.GetSchemaColumnByMetaPath(metaPath);
					metaPathsUIds.Add(metaPath, column.UId);
				}
			}
			return metaPathsUIds;
		}

		/// <summary>
		/// Older condition format, a map from column UId to a Guid value. A null or empty map
		/// matches everything; otherwise the entity matches when any listed column currently holds
		/// its value, so the pairs are OR-ed. Example: Status A and Owner B match an entity whose
		/// Owner is B even when its Status differs.
		/// </summary>
		private static bool GetIsMatchConditionWithPreviousDataFormat(Entity entity, string conditionData) {
			var columnUIdsToValues = ConditionData.Deserialize(conditionData);
			if (columnUIdsToValues == null || columnUIdsToValues.Count == 0) {
				return true;
			}
			EntitySchemaColumnCollection entitySchemaColumns = entity.Schema.Columns;
			foreach (KeyValuePair<Guid,Guid> columnUIdToValue in columnUIdsToValues) {
				EntitySchemaColumn entitySchemaColumn = entitySchemaColumns.GetByUId(columnUIdToValue.Key);
				if (entity.GetColumnValue(entitySchemaColumn).Equals(columnUIdToValue.Value)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Falls back to the schema name when the localized caption is null or empty.
		/// </summary>
		private static string GetSchemaCaptionOrName(Schema schema) {
			string schemaCaption = (string)schema.Caption;
			if (StringUtilities.IsNullOrEmpty(schemaCaption)) {
				return schema.Name;
			}
			return schemaCaption;
		}

		/// <summary>
		/// Formats the localized not-found template with the process UId; used both for the thrown
		/// exception and for the log entry.
		/// </summary>
		private static string GetExceptionMessageProcessNotFoundByUId(string processUId) {
			var resources = new LocalizableString(ResourceManagerName, "ProcessEngine.Exception.ProcessNotFoundBy.UId");
			return string.Format((string)resources, processUId);
		}

		private static string GetExceptionMessageProcessNotFoundByElementUId(Guid elementuId) {
			var resources = new LocalizableString(ResourceManagerName,
				"ProcessEngine.Exception.ProcessNotFoundBy.ElementUId");
			return string.Format((string)resources, elementuId);
		}

		/// <summary>
		/// Logs a failed condition evaluation with the condition text, record id and schema caption
		/// as format arguments.
		/// </summary>
		private static void WriteErrorOccurredWhileApplyingConditions(UserConnection userConnection, Entity entity,
				string condition, Exception e) {
			// The workspace holds a SchemaResourceStorage, an IResourceStorage; there is no ManagerResourceStorage.
			IResourceStorage resourceStorage = userConnection.Workspace?.ResourceStorage;
			var resources = new LocalizableString(resourceStorage, ResourceManagerName,
				"ProcessEngine.Exception.MatchCondition.ByEntityModifications");
			string caption = GetSchemaCaptionOrName(entity.Schema);
			Log.ErrorFormat((string)resources, e, condition, entity.PrimaryColumnValue, caption);
		}

		/// <summary>
		/// Evaluates a condition against the record as stored in the database, not against the
		/// entity's in-memory values. An empty condition or a null converted filter counts as a
		/// match.
		/// </summary>
		private static bool GetIsMatchCondition(UserConnection userConnection, Entity entity, string conditionData) {
			if (StringUtilities.IsNullOrEmpty(conditionData)) {
				return true;
			}
			EntitySchema schema = entity.Schema;
			var query = new EntitySchemaQuery(schema);
			IEntitySchemaQueryFilterItem conditionFilter;
			try {
				var conditionConverterArgument = new ConstructorArgument("userConnection", userConnection);
				IProcessDataContractFilterConverter conditionConverter
					= ClassFactory.Get<IProcessDataContractFilterConverter>(conditionConverterArgument);
				conditionFilter = conditionConverter.ConvertToEntitySchemaQueryFilterItem(query, conditionData);
			} catch (JsonSerializationException) {
				return GetIsMatchConditionWithPreviousDataFormat(entity, conditionData);
			} catch (Exception e) {
				WriteErrorOccurredWhileApplyingConditions(userConnection, entity, conditionData, e);
				return false;
			}
			if (conditionFilter == null) {
				return true;
			}
			// The record is fetched by primary key with the condition filter applied, so a
			// returned row means the stored record satisfies the condition.
			query.AddColumn(schema.PrimaryColumn.Name);
			query.Filters.Add(conditionFilter);
			return query.GetEntity(userConnection, entity.PrimaryColumnValue) != null;
		}

		/// <summary>
		/// With process versions off, every schema may run. With them on, the named manager must
		/// implement IBaseProcessSchemaManager or NotSupportedException is thrown, and the schema
		/// must be both enabled and the active version; each refusal is logged at debug level and
		/// returns false.
		/// </summary>
		private static bool CheckCanRunProcessSchema(UserConnection userConnection, string managerName, Guid schemaId) {
			if (!GlobalAppSettings.UseProcessVersions) {
				return true;
			}
			var manager = userConnection.GetSchemaManager(managerName) as IBaseProcessSchemaManager;
			if (manager == null) {
				throw new NotSupportedException(managerName);
			}
			if (!manager.GetIsProcessEnabled(schemaId)) {
				Log.DebugFormat((string)_processSchemaDisabledMessage, schemaId);
				return false;
			}
			if (!manager.GetIsActiveVersion(schemaId)) {
				Log.DebugFormat((string)_processSchemaIsNotActiveMessage, schemaId);
				return false;
			}
			return true;
		}

		/// <summary>
		/// A single assignment to the volatile field, so readers see either the old reference or
		/// the complete new dictionary.
		/// </summary>
		private static void SetProcessActivityStatusDictionary(Dictionary<ProcessStatus, Guid> processActivityStatus) {
			_processActivityStatusDictionary = processActivityStatus;
		}

		/// <summary>
		/// Decides whether a process reminder must move: only when the save changed StartDate and
		/// the activity is bound to a process element. The event arguments must be
		/// EntityAfterEventArgs or the cast throws, which SynchronizeProcessNotification catches.
		/// Null old or new values become default(DateTime), so setting a date where there was none
		/// counts as a change. On true, notification carries the element id and the new start date.
		/// </summary>
		private static bool GetIsNotificationUpdateRequired(IEntity activity,
				ProcessExecutingContext savingContext, out ProcessElementNotification notification) {
			notification = null;
			EntityColumnValue startDateColumnValue = ((EntityAfterEventArgs)savingContext.ThrowEventArgs)
				.ModifiedColumnValues.FindByName("StartDate");
			if (startDateColumnValue == null) {
				return false;
			}
			object oldStartDate = startDateColumnValue.OldValue;
			if (oldStartDate == null)
				oldStartDate = default(DateTime);
			var activityOldStartDate = (DateTime)oldStartDate;
			object startDate = startDateColumnValue.Value;
			if (startDate == null)
				startDate = default(DateTime);
			var activityStartDate = (DateTime)startDate;
			if (activityStartDate.Equals(activityOldStartDate)) {
				return false;
			}
			// ProcessElementId is read from the database only when the entity has not loaded it
			// yet.
			if (!activity.GetIsColumnValueLoaded(ProcessElementIdParameterName)) {
				activity.FetchFromDB(new[] {ProcessElementIdParameterName}, false);
			}
			var processElementId = activity.GetTypedColumnValue<Guid>(ProcessElementIdParameterName);
			if (processElementId.IsEmpty()) {
				return false;
			}
			notification = new ProcessElementNotification {
				Id = processElementId,
				StartDate = activityStartDate
			};
			return true;
		}

		private void WriteErrorOccurredWhenContinueExecutingElement(Guid processElementId, Exception e) {
			var resources = new LocalizableString(ResourceManagerName,
				"ProcessEngine.Exception.ContinueExecuting.ByElementId");
			Log.ErrorFormat((string)resources, e, processElementId);
		}

		private void WriteErrorWhenProcessNotFound(string processUId, Exception e) {
			string message = GetExceptionMessageProcessNotFoundByUId(processUId);
			Log.Error(message, e);
		}

		/// <summary>
		/// Copies every non-null property value of the supplied strategy, public or not, onto this
		/// engine's strategy through reflection, so a caller can replace only some delegates and
		/// keep the defaults for the rest. A null strategy leaves all defaults in place.
		/// </summary>
		private void Initialize(ProcessEngineStrategy processEngineStrategy) {
			if (processEngineStrategy == null) {
				return;
			}
			var strategyType = typeof(ProcessEngineStrategy);
			BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo[] properties = strategyType.GetProperties(bindingFlags);
			foreach (PropertyInfo property in properties) {
				object value = property.GetValue(processEngineStrategy, null);
				if (value != null) {
					property.SetValue(_processEngineStrategy, value);
				}
			}
		}

		/// <summary>
		/// Default status loader: reads SysProcessStatus and maps the integer Value column (index
		/// 1) to the row Id (index 0). Two rows with the same Value make Dictionary.Add throw.
		/// </summary>
		private Dictionary<ProcessStatus, Guid> GetProcessActivityStatusDictionary() {
			var select = new Select(UserConnection).Column(IdParameterName).Column("Value").From("SysProcessStatus");
			var result = new Dictionary<ProcessStatus, Guid>();
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
					DBTypeConverter dbValueConverter = UserConnection.DBTypeConverter;
					while (dataReader.Read()) {
						result.Add(
							(ProcessStatus)dbValueConverter.DBValueToInt(dataReader[1]),
							dbValueConverter.DBValueToGuid(dataReader[0]));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same double-checked pattern as ProcessActivityStatus. Rows are grouped by entity schema
		/// UId, and since the select orders by manager name each group keeps that order. Publishing
		/// through SetSysEntityPrcStartEventsDictionary takes the same lock again, which is allowed
		/// because the lock is reentrant for the thread that holds it.
		/// </summary>
		private Dictionary<Guid, List<ProcessSchemaListener>> GetSysEntityPrcStartEvents() {
			if (_sysEntityPrcStartEventsDictionary != null) {
				return _sysEntityPrcStartEventsDictionary;
			}
			lock (_sysEntityPrcStartEventsLock) {
				if (_sysEntityPrcStartEventsDictionary != null) {
					return _sysEntityPrcStartEventsDictionary;
				}
				var result = new Dictionary<Guid, List<ProcessSchemaListener>>();
				Select select = GetSysEntityPrcStartEventSelect();
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
						DBTypeConverter converter = UserConnection.DBTypeConverter;
						string managerName = ProcessSchemaManager.Name;
						while (dataReader.Read()) {
							var listener = new ProcessSchemaListener(dataReader, converter, managerName);
							List<ProcessSchemaListener> entityStartEvents;
							if (!result.TryGetValue(listener.EntitySchemaUId, out entityStartEvents)) {
								entityStartEvents = new List<ProcessSchemaListener>();
								result.Add(listener.EntitySchemaUId, entityStartEvents);
							}
							entityStartEvents.Add(listener);
						}
					}
				}
				SetSysEntityPrcStartEventsDictionary(result);
			}
			return _sysEntityPrcStartEventsDictionary;
		}

		/// <summary>
		/// Starts a new process for every cached start event that waits for a random signal equal
		/// to this one, compared ordinally, and whose schema may run. Each run is isolated: a
		/// failure is logged and the loop goes on.
		/// </summary>
		private void ThrowSignalToSysEntityPrcStartEvents(string signal) {
			foreach (List<ProcessSchemaListener> formProcessListeners in SysEntityPrcStartEvents.Values) {
				foreach (ProcessSchemaListener startEvent in formProcessListeners) {
					if (!startEvent.WaitingRandomSignal || startEvent.Signal != signal) {
						continue;
					}
					Guid processSchemaId = startEvent.ProcessSchemaId;
					if (!CheckCanRunProcessSchema(UserConnection, startEvent.ManagerName, processSchemaId)) {
						continue;
					}
					var settings = new ProcessRunnerSettings {
						SchemaId = processSchemaId,
						SchemaElementUId = startEvent.ProcessSchemaElementUId
					};
					try {
						IProcessRunner runner = ProcessRunnerFactory.Create(startEvent.ManagerName, settings);
						runner.Initialize();
						runner.Run();
					} catch (Exception e) {
						Log.Error(e);
					}
				}
			}
		}

		/// <summary>
		/// CreatedOn and ModifiedOn share one parameter object, as do CreatedById and ModifiedById,
		/// so LinkProcessToEntity fills each pair with one assignment by parameter name.
		/// </summary>
		private void InitializeSysProcessEntityInsert() {
			var createdOn = new QueryParameter(CreatedOnParameterName, null);
			var currentUserId = new QueryParameter(CurrentUserIdParameterName, null, GuidDataValueType);
			_sysProcessEntityInsert = new Insert(UserConnection)
				.Into("SysProcessEntity")
				.Set(CreatedOnParameterName, createdOn)
				.Set("CreatedById", currentUserId)
				.Set("ModifiedOn", createdOn)
				.Set(ModifiedByIdParameterName, currentUserId)
				.Set(SysProcessIdParameterName, new QueryParameter(SysProcessIdParameterName, null, GuidDataValueType))
				.Set(EntityIdParameterName, new QueryParameter(EntityIdParameterName, null, GuidDataValueType))
				.Set(EntitySchemaUIdParameterName,
					new QueryParameter(EntitySchemaUIdParameterName, null, GuidDataValueType))
				.Set(EntityDisplayValueParameterName, new QueryParameter(EntityDisplayValueParameterName, null));
			_sysProcessEntityInsert.InitializeParameters();
		}

		/// <summary>
		/// Column names and parameter names differ: RecordId is fed by the EntityId parameter and
		/// ChangedColumns by ChangeColumns, the names AddProcessListenerInternal sets. CreatedById
		/// and ModifiedById share one parameter holding the current contact.
		/// </summary>
		private void InitializeSysEntityCommonPrcElInsert() {
			var modifiedByContactId = new QueryParameter(ModifiedByIdParameterName, null, GuidDataValueType);
			_sysEntityCommonPrcElInsert =
				new Insert(UserConnection)
				.Into(SysEntityCommonPrcElSchemaName)
				.Set("RecordId", new QueryParameter(EntityIdParameterName, null, GuidDataValueType))
				.Set(ProcessElementIdParameterName,
					new QueryParameter(ProcessElementIdParameterName, null, GuidDataValueType))
				.Set(ConditionDataParameterName,
					new QueryParameter(ConditionDataParameterName, null, MaxSizeTextDataValueTypeName))
				.Set("ChangedColumns",
					new QueryParameter(ChangeColumnsParameterName, null, MaxSizeTextDataValueTypeName))
				.Set(RecordChangeTypeParameterName, new QueryParameter(RecordChangeTypeParameterName, null))
				.Set("CreatedById", modifiedByContactId)
				.Set(ModifiedByIdParameterName, modifiedByContactId)
				.Set(EntitySchemaUIdParameterName,
					new QueryParameter(EntitySchemaUIdParameterName, null, GuidDataValueType));
			_sysEntityCommonPrcElInsert.InitializeParameters();
		}

		/// <summary>
		/// Counts SysProcessEntity rows for the record and schema, but only those whose
		/// SysProcessId matches a SysProcessLog row with the given process id;
		/// GetIsSysProcessEntityExists treats any count above zero as linked.
		/// </summary>
		private void InitializeSysProcessEntityExistsSelect() {
			_sysProcessEntityExistsSelect = (Select)new Select(UserConnection)
				.Column(Func.Count(IdParameterName)).As("SysProcessEntitiesCount")
				.From("SysProcessEntity")
				.Where(EntityIdParameterName).IsEqual(new QueryParameter(EntityIdParameterName, null, GuidDataValueType))
				.And(EntitySchemaUIdParameterName).IsEqual(
					new QueryParameter(EntitySchemaUIdParameterName, null, GuidDataValueType))
				.And()
				.Exists(new Select(UserConnection)
							.Column("SysProcessLog", IdParameterName)
							.From("SysProcessLog")
							.Where("SysProcessEntity", SysProcessIdParameterName)
							.IsEqual("SysProcessLog", IdParameterName)
							.And("SysProcessLog", IdParameterName).IsEqual(new QueryParameter(SysProcessIdParameterName,
								null, GuidDataValueType)));
			_sysProcessEntityExistsSelect.InitializeParameters();
		}

		/// <summary>
		/// Reads one SysProcessData row with its schema's manager name, limited to schemas whose
		/// package belongs to the current workspace. The workspace id is bound once when the
		/// statement is built; only the Id parameter is set per call.
		/// </summary>
		private void InitializeSysProcessDataSelect() {
			DataValueType dataValueType = GuidDataValueType;
			_sysProcessDataSelect = (Select)new Select(UserConnection)
				.Column("SysProcessData", IdParameterName)
				.Column("SysProcessData", "SysSchemaId")
				.Column("SysProcessData", "ParentId")
				.Column("SysProcessData", "OwnerId")
				.Column("SysProcessData", "PropertiesData")
				.Column("SysProcessData", "ProcessListeners")
				.Column("SysSchema", ManagerNameParameterName).As(ManagerNameParameterName)
				.From("SysProcessData")
				.InnerJoin("SysSchema").On("SysSchema", IdParameterName).IsEqual("SysProcessData", "SysSchemaId")
				.Where("SysProcessData", IdParameterName)
				.IsEqual(new QueryParameter(IdParameterName, null, dataValueType))
				.And().Exists(new Select(UserConnection)
				.Column(IdParameterName)
				.From("SysPackage")
				.Where(IdParameterName).IsEqual("SysSchema", "SysPackageId")
				.And(SysWorkspaceIdParameterName).IsEqual(new QueryParameter(SysWorkspaceIdParameterName,
					UserConnection.Workspace.Id, dataValueType)));
			_sysProcessDataSelect.InitializeParameters();
		}

		/// <summary>
		/// Builds an update that sets Activity.ProcessElementId to the null-valued parameter for
		/// one record; callers may add a StatusId set before executing it.
		/// </summary>
		private Update GetActivityUpdate(Guid entityId) {
			return (Update)new Update(UserConnection, "Activity")
				.Set(ProcessElementIdParameterName,
					new QueryParameter(ProcessElementIdParameterName, null, GuidDataValueType))
				.Where(IdParameterName)
				.IsEqual(new QueryParameter(EntityIdParameterName, entityId, GuidDataValueType));
		}

		/// <summary>
		/// Goes through the Activity entity without admin rights instead of a raw update; returns
		/// false when the record cannot be fetched or the save reports failure. StatusId changes
		/// only for a non-empty status id.
		/// </summary>
		private bool RemoveActivityProcessListenerWithRemindings(Guid activityId, Guid activityStatusId) {
			Entity activity = EntitySchemaManager.GetInstanceByName("Activity").CreateEntity(UserConnection);
			activity.UseAdminRights = false;
			bool saveSuccess = activity.FetchFromDB(activityId, false);
			if (saveSuccess) {
				activity.SetColumnValue(ProcessElementIdParameterName, null);
				if (activityStatusId.IsNotEmpty()) {
					activity.SetColumnValue(StatusIdParameterName, activityStatusId);
				}
				saveSuccess = activity.Save(false, true);
			}
			return saveSuccess;
		}

		/// <summary>
		/// Wraps a column name in the database engine's identifier delimiters.
		/// </summary>
		private string BuildSchemaColumnNameSqlText(string columnName) {
			return UserConnection.DBEngine.StartDelimiter + columnName + UserConnection.DBEngine.EndDelimiter;
		}

		/// <summary>
		/// Returns the bitwise OR of RemindToAuthor and RemindToOwner for one activity, so true
		/// when either reminder flag is set.
		/// </summary>
		private bool ExistActivityRemindings(Guid entityId) {
			return ((Select)new Select(UserConnection)
				.Column(new QueryColumnExpression(Column.SqlText(UserConnection.DBEngine.GetBitwiseOperationSqlText(
					"RemindToAuthor", BitwiseOperation.Or, BuildSchemaColumnNameSqlText("RemindToOwner")))))
				.From("Activity")
				.Where(IdParameterName)
				.IsEqual(new QueryParameter(EntityIdParameterName, entityId, GuidDataValueType)))
				.ExecuteScalar<bool>();
		}

		/// <summary>
		/// Fills the cached exists-select with process, record and schema ids and reports whether
		/// any matching link row exists.
		/// </summary>
		private bool GetIsSysProcessEntityExists(Guid processUId, Guid entitySchemaUId, Guid entityId) {
			QueryParameterCollection parameters = SysProcessEntityExistsSelect.Parameters;
			parameters.GetByName(SysProcessIdParameterName).Value = processUId;
			parameters.GetByName(EntityIdParameterName).Value = entityId;
			parameters.GetByName(EntitySchemaUIdParameterName).Value = entitySchemaUId;
			return SysProcessEntityExistsSelect.ExecuteScalar<int>() > 0;
		}

		/// <summary>
		/// Default strategy for adding a listener. One-to-one parent associations are climbed to
		/// the topmost schema so the row is keyed by the root table's schema UId, the same key
		/// RemoveProcessListener looks for. Returns whether the caller should also set the
		/// ProcessListeners mask bit, which is false only for Inserted listeners.
		/// </summary>
		private bool AddProcessListenerInternal(EntitySchema entitySchema, Guid entityId,
				Guid processElementUId, string conditionData, string changedColumns,
				EntityChangeType entityChangeType) {
			EntitySchema verticalRootSchema = entitySchema;
			while (verticalRootSchema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation) {
				verticalRootSchema = verticalRootSchema.ParentSchema;
			}
			QueryParameterCollection parameters = SysEntityCommonPrcElInsert.Parameters;
			parameters.GetByName(EntityIdParameterName).Value = entityId;
			parameters.GetByName(ProcessElementIdParameterName).Value = processElementUId;
			parameters.GetByName(ConditionDataParameterName).Value = conditionData;
			parameters.GetByName(ChangeColumnsParameterName).Value = changedColumns;
			parameters.GetByName(RecordChangeTypeParameterName).Value = entityChangeType;
			parameters.GetByName(ModifiedByIdParameterName).Value = UserConnection.CurrentUser.ContactId;
			parameters.GetByName(EntitySchemaUIdParameterName).Value = verticalRootSchema.UId;
			SysEntityCommonPrcElInsert.Execute();
			return !(entityChangeType == EntityChangeType.Inserted);
		}

		/// <summary>
		/// Default strategy for removing a listener. The row for record, element and change type is
		/// deleted first; without a schema name or primary column nothing else happens. Otherwise
		/// the change type's value is subtracted from the record's ProcessListeners mask, but only
		/// when no listener row remains for that record and change type. Example: mask 6, change
		/// type 2, no rows left gives 4.
		/// </summary>
		private void RemoveProcessListener(string entitySchemaName, string entitySchemaPrimaryColumnName,
				Guid entityId, Guid processElementUId, EntityChangeType entityChangeType) {
			new Delete(UserConnection)
				.From(SysEntityCommonPrcElSchemaName)
				.Where("RecordId").IsEqual(Column.Parameter(entityId))
				.And(ProcessElementIdParameterName).IsEqual(Column.Parameter(processElementUId))
				.And(RecordChangeTypeParameterName).IsEqual(Column.Parameter(entityChangeType))
				.Execute();
			if (StringUtilities.IsNullOrEmpty(entitySchemaName)
				|| StringUtilities.IsNullOrEmpty(entitySchemaPrimaryColumnName)) {
				return;
			}
			var anyListenerIsSetEntityListenerExistQuery =
				new Select(UserConnection)
				.Column(IdParameterName)
				.From(SysEntityCommonPrcElSchemaName)
				.Where("RecordId").IsEqual(Column.Parameter(entityId))
				.And(RecordChangeTypeParameterName).IsEqual(Column.Parameter(entityChangeType));
			var columnValue = new QueryColumnExpression(
				ArithmeticOperation.Subtraction,
				Column.SourceColumn(ProcessListenersColumnName),
				Column.Parameter((int)entityChangeType));
			new Update(UserConnection, entitySchemaName).Set(ProcessListenersColumnName, columnValue)
				.Where(entitySchemaPrimaryColumnName).IsEqual(Column.Parameter(entityId))
				.And().Not().Exists(anyListenerIsSetEntityListenerExistQuery)
				.Execute();
		}

		/// <summary>
		/// The invariant culture keeps the number free of culture-specific formatting when it is
		/// spliced into SQL text.
		/// </summary>
		private string ConvertToString(EntityChangeType entityChangeType) {
			return ((int)entityChangeType).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Rebuilds a process from the session entry written by SetProcessPropertiesData. The
		/// schema is found through the stored manager name and UId; a ProcessBasedSchema yields an
		/// events process and anything else is cast to ProcessSchema, then the JSON properties are
		/// read into it. A missing schema key in the entry makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		private bool TryGetProcessFromDataStore(string processUId, out Process.Process process) {
			process = null;
			var commonData = ProcessPropertiesData[processUId] as Dictionary<string, string>;
			if (commonData == null) {
				return false;
			}
			// An entry whose properties string is empty or missing counts as not found.
			if (!commonData.TryGetValue(PropertiesDataPropertyName, out string properties)
					|| StringUtilities.IsNullOrEmpty(properties)) {
				return false;
			}
			using (var reader = new JsonDataReader(new StringReader(properties))) {
				var schemaUId = new Guid(commonData[Norlelia.Core.Process.Process.SchemaUIdPropertyName]);
				string managerName = commonData[Norlelia.Core.Process.Process.SchemaManagerNamePropertyName];
				object baseProcessSchema = UserConnection.GetSchemaManager(managerName).GetInstanceByUId(schemaUId);
				var schema = baseProcessSchema as ProcessBasedSchema;
				process = schema != null
					? schema.CreateEventsProcess(UserConnection)
					: ((ProcessSchema)baseProcessSchema).CreateProcess(UserConnection);
				// The reader is moved onto the first token before the process reads its
				// properties.
				reader.Read();
				process.ReadPropertiesData(reader);
			}
			return process != null;
		}

		/// <summary>
		/// Saves the process component set through the flow engine state service when the schema
		/// can use the flow engine, then caches the process for the request.
		/// </summary>
		private void SetActiveProcess(Process.Process process) {
			if (ProcessSchemaManager.GetCanUseFlowEngine(UserConnection, process.BaseProcessSchema)) {
				ProcessServiceProvider.FlowEngineStateService.SaveProcessComponentSet(process);
			}
			SetProcess(process);
		}

		/// <summary>
		/// Loads a process by its SysProcessData id; returns null when the row is not found in the
		/// current workspace. A row without ParentId is a top-level process, a row with one is an
		/// element of its owner process.
		/// </summary>
		private Process.Process FetchProcessFromDB(string sysProcessDataId) {
			SysProcessData sysProcessData;
			if (!TryGetSysProcessData(new Guid(sysProcessDataId), out sysProcessData)) {
				return null;
			}
			Process.Process process;
			var ownerProcessElementId = sysProcessData.GetTypedColumnValue<Guid>("ParentId");
			if (ownerProcessElementId.IsEmpty()) {
				// Only the schema id is needed here: the runner creates an empty instance that the
				// stored properties then fill, and the result is cached through SetActiveProcess.
				var settings = new ProcessRunnerSettings {
					SchemaId = sysProcessData.GetTypedColumnValue<Guid>("SysSchemaId")
				};
				string managerName = sysProcessData.GetTypedColumnValue<string>(ManagerNameParameterName);
				process = ProcessRunnerFactory.Create(managerName, settings).CreateProcess();
				using (Stream dataStream = sysProcessData.GetStreamValue("PropertiesData")) {
					using (var reader = new JsonDataReader(new StreamReader(dataStream))) {
						reader.Read();
						process.ReadPropertiesData(reader);
						SetActiveProcess(process);
					}
				}
			} else {
				// The owner is loaded, from the database if needed, and this row's id is looked up
				// among its flow elements; an owner that cannot be found makes GetProcessByUId
				// throw.
				process = GetProcessByUId(ownerProcessElementId.ToString(), true);
				process = (Process.Process)process.FindFlowElementByUId(sysProcessData.PrimaryColumnValue);
			}
			return process;
		}

		/// <summary>
		/// Sets IsSaved on a process and recursively on its sub-processes; a list of flow elements
		/// is treated as sub-processes when its first element is a process.
		/// </summary>
		private void SetIsSavedProcess(Process.Process parentProcess, bool isSaved) {
			parentProcess.IsSaved = isSaved;
			foreach (var processElements in parentProcess.FlowElements.Values) {
				if (processElements[0].IsProcess) {
					foreach (var processElement in processElements) {
						SetIsSavedProcess((Process.Process) processElement, isSaved);
					}
				}
			}
		}

		/// <summary>
		/// Walks up the owner chain to the first process that has waiting user tasks, or to the
		/// root, and returns that count. Example: a sub-process with none under an owner with two
		/// returns 2.
		/// </summary>
		private int GetWaitingUserTasksCount(Process.Process owner) {
			while (owner.WaitingUserTasks.Count == 0 && owner.Owner != null) {
				owner = owner.Owner;
			}
			return owner.WaitingUserTasks.Count;
		}

		/// <summary>
		/// Passes readiness back through the NextProcessElementReady property of the entity's
		/// Process object, set by reflection when the first argument is an Entity;
		/// GetIsNextElementReady reads it back.
		/// </summary>
		private void SetNextProcessElementReady(int waitingUserTasksCount, params object[] parameters) {
			if (parameters.Length > 0) {
				var entity = parameters[0] as Entity;
				if (entity != null) {
					ReflectionUtilities.TrySetPropertyValue(
						entity.Process,
						"NextProcessElementReady",
						waitingUserTasksCount > 0);
				}
			}
		}

		/// <summary>
		/// Default completion strategy. A finished owner is dropped from the request cache and
		/// reported as is; an element already Done reports the next element as ready without
		/// running again. Otherwise the element completes with the arguments; an exception marks
		/// the descriptor Error and is written to the process log instead of propagating. On
		/// success the waiting user task count is taken from up the owner chain and mirrored onto
		/// the entity.
		/// </summary>
		private ProcessDescriptor CompleteExecuting(ProcessActivity processElement, params object[] parameters) {
			var result = new ProcessDescriptor();
			Process.Process process = processElement.Owner;
			result.UId = process.UId;
			result.ProcessStatus = processElement.Status;
			if (process.Status == ProcessStatus.Done) {
				ActiveProcesses.Remove(processElement.OwnerUId);
				return result;
			}
			if (processElement.Status == ProcessStatus.Done) {
				result.IsNextElementReady = true;
				return result;
			}
			process.IsProcessExecutedByService = true;
			try {
				result.IsNextElementReady = processElement.CompleteExecuting(parameters);
				result.ProcessStatus = process.Status;
			} catch (Exception error) {
				result.ProcessStatus = ProcessStatus.Error;
				string message = error.ToString();
				processElement.WriteErrorToProcessLog(processElement.UserConnection, message);
				return result;
			}
			int waitingUserTasksCount = GetWaitingUserTasksCount(process);
			result.WaitingUserTasksCount = waitingUserTasksCount;
			SetNextProcessElementReady(waitingUserTasksCount, parameters);
			return result;
		}

		/// <summary>
		/// Loads the process owning the element and logs an Error status with an item-not-found
		/// message; process stays null when the element's process id is unknown.
		/// </summary>
		private void UpdateOwnerErrorStatusInLog(Guid processElementUId, out Process.Process process) {
			process = FindProcessByProcessElementUId(processElementUId);
			if (process == null) {
				return;
			}
			var resources = new LocalizableString(ResourceManagerName, "ManagerItemCollection.Exception.ItemNotFoundBy.UId");
			string itemNotFoundByUIdFormat = string.Format((string)resources, processElementUId);
			process.UpdateStatusInLog(UserConnection, ProcessStatus.Error, itemNotFoundByUIdFormat);
		}

		/// <summary>
		/// Entry behind the strategy delegate: an unknown element id yields an Error descriptor,
		/// carrying the owner's UId when the owner can still be found.
		/// </summary>
		private ProcessDescriptor CompleteExecuting(UserConnection userConnection, Guid elementUId,
				params object[] parameters) {
			ProcessActivity processElement = FindProcessElementByUId(elementUId);
			if (processElement == null) {
				var descriptor = new ProcessDescriptor {
					ProcessStatus = ProcessStatus.Error
				};
				Process.Process process;
				UpdateOwnerErrorStatusInLog(elementUId, out process);
				if (process != null) {
					descriptor.UId = process.UId;
				}
				return descriptor;
			}
			return CompleteExecuting(processElement, parameters);
		}

		/// <summary>
		/// Reads the flag set by SetNextProcessElementReady; false when there is no entity, no
		/// Process object, no such property or a false value.
		/// </summary>
		private bool GetIsNextElementReady(Entity entity) {
			if (entity == null || entity.Process == null) {
				return false;
			}
			object value;
			return ReflectionUtilities.TryGetPropertyValue(entity.Process, "NextProcessElementReady", out value)
				&& (bool)value;
		}

		/// <summary>
		/// Lists listener rows for one record, change type and entity schema with element,
		/// condition, column list, manager name, process schema UId and process data id. The inner
		/// joins leave out listeners whose element, process or schema row is missing, and the
		/// NoLock hint reads without shared locks.
		/// </summary>
		private Select GetSysEntityCommonPrcElSchemaSelect(UserConnection userConnection) {
			var select = (Select)new Select(userConnection)
				.Column(SysEntityCommonPrcElSchemaName, IdParameterName)
				.Column(SysEntityCommonPrcElSchemaName, ProcessElementIdParameterName)
				.Column(SysEntityCommonPrcElSchemaName, ConditionDataParameterName)
				.Column(SysEntityCommonPrcElSchemaName, "ChangedColumns")
				.Column(SysEntityCommonPrcElSchemaName, RecordChangeTypeParameterName)
				.Column("SysSchema", ManagerNameParameterName)
				.Column("SysSchema", "UId").As("ProcessSchemaUId")
				.Column("SysProcessData", IdParameterName).As("SysProcessDataId")
				.From(SysEntityCommonPrcElSchemaName)
				.WithHints(Hints.NoLock)
				.InnerJoin("SysProcessElementData").As("SysProcessElementData")
				.On("SysProcessElementData", IdParameterName).IsEqual(SysEntityCommonPrcElSchemaName, ProcessElementIdParameterName)
				.InnerJoin("SysProcessData").As("SysProcessData").On("SysProcessData", IdParameterName).IsEqual("SysProcessElementData", SysProcessIdParameterName)
				.InnerJoin("SysSchema").As("SysSchema").On("SysSchema", IdParameterName).IsEqual("SysProcessData", "SysSchemaId")
				.Where("RecordId").IsEqual(new QueryParameter(EntityIdParameterName, null, "Guid"))
				.And(RecordChangeTypeParameterName).IsEqual(new QueryParameter(RecordChangeTypeParameterName, 0))
				.And(EntitySchemaUIdParameterName).IsEqual(new QueryParameter(EntitySchemaUIdParameterName,
					null, "Guid"));
			select.InitializeParameters();
			return select;
		}

		/// <summary>
		/// Finds processes waiting on the record whose schema belongs to the DCM manager, returning
		/// each process id with its schema UId; CancelNotEnabledDcmProcess filters the enabled case
		/// out.
		/// </summary>
		private Select GetDcmDisabledProcessSelect(UserConnection userConnection) {
			DataValueType guidDataValueType = GuidDataValueType;
			string dcmSchemaManagerName = userConnection.DcmSchemaManager.Name;
			var query = (Select)new Select(userConnection)
				.Column("process", IdParameterName).As("ProcessId")
				.Column("schema", "UId").As("ProcessSchemaUId")
				.From(SysEntityCommonPrcElSchemaName).As("signal")
				.InnerJoin("SysProcessElementData").As("el")
				.On("el", IdParameterName).IsEqual("signal", ProcessElementIdParameterName)
				.InnerJoin("SysProcessData").As("process")
				.On("process", IdParameterName).IsEqual("el", SysProcessIdParameterName)
				.InnerJoin("SysSchema").As("schema")
				.On("schema", IdParameterName).IsEqual("process", "SysSchemaId")
				.Where("RecordId").IsEqual(new QueryParameter(EntityIdParameterName, null, guidDataValueType))
				.And(EntitySchemaUIdParameterName)
				.IsEqual(new QueryParameter(EntitySchemaUIdParameterName, null, guidDataValueType))
				.And("schema", ManagerNameParameterName)
				.IsEqual(new QueryParameter(ManagerNameParameterName, dcmSchemaManagerName));
			query.InitializeParameters();
			return query;
		}

		/// <summary>
		/// Re-registers a listener with its original condition, column list and change type.
		/// </summary>
		private void AddProcessListener(Guid entityId, Guid entitySchemaUId, ProcessListener processListener) {
			AddProcessListener(entityId, entitySchemaUId, processListener.Id, processListener.ConditionData,
				processListener.ChangedColumns, processListener.RecordChangetype);
		}

		/// <summary>
		/// Uses the context's process when the ids match, otherwise loads it, from the database if
		/// needed; any lookup error is logged and yields null so ThrowSignal can skip that element.
		/// </summary>
		private Process.Process FindProcess(ProcessExecutingContext context, Guid sysProcessId) {
			string processUId = sysProcessId.ToString();
			Process.Process process;
			try {
				process = sysProcessId == context.Process.UId ? context.Process : GetProcessByUId(processUId, true);
			} catch (ItemNotFoundException e) {
				WriteErrorWhenProcessNotFound(processUId, e);
				return null;
			} catch (Exception e) {
				WriteErrorWhenProcessNotFound(processUId, e);
				return null;
			}
			return process;
		}

		/// <summary>
		/// Process caching is tied to a web request; without one, SetProcess, RemoveCurrentProcess
		/// and FindProcessByUId skip the stores.
		/// </summary>
		private bool GetIsCurrentHttpContextNull() {
			return HttpContext.Current == null;
		}

		/// <summary>
		/// Processes whose schema is an entity schema are neither cached nor stored in the session.
		/// </summary>
		private bool GetIsEntitySchema(Schema schema) {
			return schema is EntitySchema;
		}

		/// <summary>
		/// Returns null without running when a listener from the DCM manager is already among the
		/// record's listeners; otherwise starts the case for this record through the strategy's DCM
		/// runner.
		/// </summary>
		private Process.Process RunDcmProcess(Guid entityPrimaryColumnValue, DcmSchema dcmSchema,
				IList<ProcessListener> processListeners) {
			string managerName = UserConnection.DcmSchemaManager.Name;
			bool isDcmProcessListenerColumnChanged = processListeners != null
				&& processListeners.Any(listener => listener.ManagerName == managerName);
			if (isDcmProcessListenerColumnChanged) {
				return null;
			}
			var settings = new ProcessRunnerSettings {
				SchemaId = dcmSchema.Id,
				EntityId = entityPrimaryColumnValue
			};
			DcmRunner runner = _processEngineStrategy.CreateDcmRunner(UserConnection, settings);
			return runner.Run(dcmSchema, entityPrimaryColumnValue);
		}

		/// <summary>
		/// True when the loaded ProcessListeners mask lacks the change type's bit, so the listener
		/// query can be skipped. Example: mask 4 and change type 2 give 4 AND 2 = 0, skip. A
		/// missing or unloaded column means the database must be asked.
		/// </summary>
		private bool SkipGetProcessListeners(Entity entity, EntitySchema entitySchema, int modificationType) {
			EntitySchemaColumn processListenersColumn =
				entitySchema.Columns.FindByName(ProcessListenersColumnName);
			if (processListenersColumn != null && entity.IsColumnValueLoaded(processListenersColumn) &&
				(entity.GetTypedColumnValue<int>(processListenersColumn) & modificationType) == 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Creates a runner for the manager, initializes it and runs it; exceptions reach the
		/// caller.
		/// </summary>
		private Process.Process RunProcess(string managerName, ProcessRunnerSettings settings) {
			IProcessRunner runner = ProcessRunnerFactory.Create(managerName, settings);
			runner.Initialize();
			return runner.Run();
		}

        #endregion

        #region Methods: Internal

        /// <summary>
        /// Drops the shared start-event cache so the next access reloads it from the database.
        /// </summary>
        internal static void ClearEntityStartSignalCache() {
			lock (_sysEntityPrcStartEventsLock) {
				_sysEntityPrcStartEventsDictionary = null;
			}
		}

		/// <summary>
		/// Throws on a null connection, then reads the loop limit setting with 100 as the default.
		/// </summary>
		internal static int GetMaxLoopCount(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, nameof(userConnection));
			return userConnection.GetSettingsValue(MaxLoopCountSysSettingsCode, 100);
		}

		/// <summary>
		/// Returns null when the session has no entry for the id or the entry is not a string
		/// dictionary.
		/// </summary>
		internal Dictionary<string, string> FindProcessPropertiesDataByUId(string processUId) {
			return ProcessPropertiesData[processUId] as Dictionary<string, string>;
		}

		internal Dictionary<string, string> GetProcessPropertiesDataByUId(string processUId) {
			Dictionary<string, string> result = FindProcessPropertiesDataByUId(processUId);
			if (result == null) {
				throw new ItemNotFoundException(processUId);
			}
			return result;
		}

		/// <summary>
		/// Selects start events of the current workspace ordered by manager name. With versions off
		/// only rows flagged IsMaxVersion count; with versions on every version is returned and
		/// CheckCanRunProcessSchema filters at run time.
		/// </summary>
		internal Select GetSysEntityPrcStartEventSelect() {
			var select = (Select)new Select(UserConnection)
				.Column(IdParameterName)
				.Column(EntitySchemaUIdParameterName)
				.Column(RecordChangeTypeParameterName)
				.Column("ProcessSchemaId")
				.Column(ManagerNameParameterName)
				.Column("ProcessSchemaElementUId")
				.Column(ConditionDataParameterName)
				.Column("ChangedColumns")
				.Column("WaitingRandomSignal")
				.Column("Signal")
				.From("VwSysEntityPrcStartEvent")
				.Where(SysWorkspaceIdParameterName).IsEqual(new QueryParameter(SysWorkspaceIdParameterName,
					UserConnection.Workspace.Id, "Guid"))
				.OrderByAsc(ManagerNameParameterName);
			if (!GlobalAppSettings.UseProcessVersions) {
				select.And("IsMaxVersion").IsEqual(Column.Parameter(true));
			}
			return select;
		}

		/// <summary>
		/// Publishes a start-event dictionary under the lock; GetSysEntityPrcStartEvents uses it,
		/// and callers can seed the cache with it.
		/// </summary>
		internal void SetSysEntityPrcStartEventsDictionary(
				Dictionary<Guid, List<ProcessSchemaListener>> sysEntityPrcStartEvents) {
			lock (_sysEntityPrcStartEventsLock) {
				_sysEntityPrcStartEventsDictionary = sysEntityPrcStartEvents;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Removes from the specified listeners those whose start conditions the entity does not match.
		/// </summary>
		/// <param name="userConnection">A user connection.</param>
		/// <param name="entity">An entity.</param>
		/// <param name="listeners">Process start listeners of the specified entity.</param>
		public static void ActualizeProcessSchemaListeners(UserConnection userConnection, Entity entity,
				Collection<ProcessSchemaListener> listeners) {

			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(entity, "entity");
			ValidateUtilities.CheckArgumentNull(listeners, "listeners");

			ValidateUtilities.CheckArgumentNull(listeners, "processSchemaListeners");
			// Iterates from the end so RemoveAt does not shift items that are still to be visited.
			int i = listeners.Count;
			while (i > 0) {
				i--;
				ProcessSchemaListener listener = listeners[i];
				if (!GetIsMatchCondition(userConnection, entity, listener.ConditionData)) {
					listeners.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Stores schema UId, manager name and serialized properties under the instance UId in the
		/// session store so TryGetProcessFromDataStore can rebuild the process later. Entity-schema
		/// processes are skipped, and an existing entry for the same key is replaced.
		/// </summary>
		public void SetProcessPropertiesData(Process.Process process) {
			if (GetIsEntitySchema(process.Schema)) {
				return;
			}
			string key = process.InstanceUId;
			var commonData = new Dictionary<string, string>();
			commonData[Norlelia.Core.Process.Process.SchemaUIdPropertyName] = process.SchemaUId.ToString();
			commonData[Norlelia.Core.Process.Process.SchemaManagerNamePropertyName] = process.Schema.SchemaManager.Name;
			commonData[PropertiesDataPropertyName] = process.GetPropertiesData();
			((IBaseStore)ProcessPropertiesData)[key] = commonData;
		}

		/// <summary>
		/// Caches the live object for the current request only.
		/// </summary>
		public void SetProcess(Process.Process process) {
			if (GetIsCurrentHttpContextNull() || GetIsEntitySchema(process.Schema)) {
				return;
			}
			((IBaseStore)ActiveProcesses)[process.InstanceUId] = process;
		}

		/// <summary>
		/// Embedded processes write their properties before leaving the request cache. Returns
		/// false outside a web request or when nothing is cached under the id.
		/// </summary>
		public bool RemoveCurrentProcess(string processUId) {
			if (GetIsCurrentHttpContextNull()) {
				return false;
			}
			var process = ActiveProcesses[processUId] as Process.Process;
			if (process == null) {
				return false;
			}
			if (process.IsEmbedded) {
				process.WritePropertiesData();
			}
			ActiveProcesses.Remove(processUId);
			return true;
		}

		/// <summary>
		/// Removes both the request and session entries of a process, but only when a session entry
		/// exists.
		/// </summary>
		public bool RemoveProcessPropertiesData(string processUId) {
			if (ProcessPropertiesData[processUId] != null) {
				ActiveProcesses.Remove(processUId);
				ProcessPropertiesData.Remove(processUId);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keys are matched by substring, so every key containing the owner UId is removed, the
		/// owner's own included. Keys are collected first and removed after the enumeration ends.
		/// </summary>
		public void RemoveSubProcessPropertiesDataByOwnerProcessUId(string ownerProcessUId) {
			var removeProcessKeys = new Collection<string>();
			foreach (string key in ProcessPropertiesData.Keys) {
				if (key.Contains(ownerProcessUId)) {
					removeProcessKeys.Add(key);
				}
			}
			foreach (string key in removeProcessKeys) {
				RemoveProcessPropertiesData(key);
			}
		}

		/// <summary>
		/// Delivers a signal in three steps: start events waiting for it launch new processes;
		/// intermediate events stored for this message complete their elements in their processes,
		/// loaded if needed; then embedded processes in the request cache that were not advanced in
		/// the second step receive the signal as an event.
		/// </summary>
		public void ThrowSignal(ProcessExecutingContext context, string signal) {
			ThrowSignalToSysEntityPrcStartEvents(signal);
			var processesUIds = new HashSet<string>();
			var select = (Select)new Select(UserConnection)
				.Column("SysProcessElementId")
				.From("SysProcessIntermediateEvent")
				.Where("Message").IsEqual(Column.Parameter(signal));
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
					while (dataReader.Read()) {
						var elementUId = dataReader.GetColumnValue<Guid>("SysProcessElementId");
						Guid sysProcessId;
						if (!TryGetSysProcessId(elementUId, out sysProcessId)) {
							continue;
						}
						Process.Process process = FindProcess(context, sysProcessId);
						// Unknown and finished processes are skipped.
						if (process == null || process.Status == ProcessStatus.Done) {
							continue;
						}
						var activity = process.FindFlowElementByUId(elementUId) as ProcessActivity;
						if (activity == null) {
							continue;
						}
						// The element is bound to the loaded process so it completes against that
						// instance.
						activity.Owner = process;
						// Processes whose element completed are remembered by instance UId and
						// excluded from the event throw below.
						if (activity.CompleteExecuting(null)) {
							processesUIds.Add(activity.Owner.InstanceUId);
						}
					}
				}
			}
			// Null when the engine was built without a user connection.
			if (ActiveProcesses == null) {
				return;
			}
			// Targets are collected before any event is thrown, so the key enumeration is finished
			// before processes react.
			var processesUIdsToThrowSignal = new Collection<string>();
			foreach (string processUId in ActiveProcesses.Keys) {
				if (!processesUIds.Contains(processUId)) {
					processesUIdsToThrowSignal.Add(processUId);
				}
			}
			foreach (string processUId in processesUIdsToThrowSignal) {
				var process = (Process.Process)ActiveProcesses[processUId];
				if (process.IsEmbedded) {
					process.ThrowEvent(process.InternalContext, signal);
				}
			}
		}

		/// <summary>
		/// Does nothing when the process is not in the request cache.
		/// </summary>
		public void ThrowMessage(string processUId, string message) {
			var process = ActiveProcesses[processUId] as Process.Process;
			if (process == null) {
				return;
			}
			process.ThrowEvent(process.InternalContext, message);
		}

		/// <summary>
		/// Fills a new SysProcessData from the first row of the workspace-limited select; on false,
		/// sysProcessData is still a new, unloaded instance.
		/// </summary>
		public bool TryGetSysProcessData(Guid sysProcessDataId, out SysProcessData sysProcessData) {
			Select select = SysProcessDataSelect;
			select.Parameters.GetByName(IdParameterName).Value = sysProcessDataId;
			sysProcessData = new SysProcessData(UserConnection);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					if (!reader.Read()) {
						return false;
					}
					sysProcessData.Load(reader);
				}
			}
			return true;
		}

		/// <summary>
		/// Throws ItemNotFoundException with the localized template and the id when no row is
		/// found.
		/// </summary>
		public SysProcessData GetProcessFromDBByUId(Guid processUId) {
			SysProcessData result;
			if (TryGetSysProcessData(processUId, out result)) {
				return result;
			}
			var localizableNotFoundErrorTemplate = new LocalizableString(ResourceManagerName,
				"ProcessEngine.Exception.ProcessNotFoundBy.UId");
			throw new ItemNotFoundException((string)localizableNotFoundErrorTemplate, processUId.ToString());
		}

		/// <summary>
		/// Looks in the request cache, then the session store, and queries the database only when
		/// findInDB is set. A hit in either store marks the process from GetParentProcess and all
		/// its sub-processes as not saved. Outside a web request both stores are skipped.
		/// </summary>
		public Process.Process FindProcessByUId(string processUId, bool findInDB) {
			Process.Process process = null;
			bool isCurrentHttpContextNull = GetIsCurrentHttpContextNull();
			if (!isCurrentHttpContextNull) {
				process = ActiveProcesses[processUId] as Process.Process;
				if (process != null || TryGetProcessFromDataStore(processUId, out process)) {
					Process.Process parentProcess = process.GetParentProcess();
					SetIsSavedProcess(parentProcess, false);
					return process;
				}
			}
			if (findInDB) {
				process = FetchProcessFromDB(processUId);
			}
			return process;
		}

		public Process.Process FindProcessByUId(string processUId) {
			return FindProcessByUId(processUId, false);
		}

		/// <summary>
		/// Same lookup, but a miss throws ItemNotFoundException.
		/// </summary>
		public Process.Process GetProcessByUId(string processUId, bool findInDB) {
			Process.Process result = FindProcessByUId(processUId, findInDB);
			if (result != null) {
				return result;
			}
			string messageTemplate = GetExceptionMessageProcessNotFoundByUId(processUId);
			throw new ItemNotFoundException(messageTemplate);
		}

		public Process.Process GetProcessByUId(string processUId) {
			return GetProcessByUId(processUId, false);
		}

		/// <summary>
		/// Writes the listener row through the strategy, then, unless the strategy returns false,
		/// ORs the change type into the record's ProcessListeners column inside SQL under a row
		/// lock, so the current stored value is used rather than one read earlier. Example: mask 2
		/// with change type 4 becomes 6.
		/// </summary>
		public void AddProcessListener(Guid recordId, Guid entitySchemaUId, Guid processElementUId,
				string conditionData = null, string changedColumns = null,
				EntityChangeType entityChangeType = EntityChangeType.Updated) {
			EntitySchema entitySchema = UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemaUId);
			bool executeUpdate = _processEngineStrategy.AddProcessListener(entitySchema, recordId,
				processElementUId, conditionData, changedColumns, entityChangeType);
			if (!executeUpdate) {
				return;
			}
			QueryColumnExpression columnValue = Column.SqlText(
				UserConnection.DBEngine.GetBitwiseOperationSqlText(ProcessListenersColumnName,
					BitwiseOperation.Or, ConvertToString(entityChangeType)));
			new Update(UserConnection, entitySchema.Name).WithHints(new RowLockHint())
				.Set(ProcessListenersColumnName, columnValue)
				.Where(entitySchema.PrimaryColumn.Name).IsEqual(new QueryParameter(EntityIdParameterName, recordId,
					GuidDataValueType))
				.Execute();
		}

		/// <summary>
		/// Entity-based variant: the listener row is written through the strategy, and the mask is
		/// updated in memory and saved through the entity without admin rights.
		/// </summary>
		public void AddProcessListener(Entity entity, Guid processElementUId, string conditionData = null,
				string changedColumns = null, EntityChangeType entityChangeType = EntityChangeType.Updated) {
			EntitySchema entitySchema = entity.Schema;
			bool executeUpdate = _processEngineStrategy.AddProcessListener(entitySchema, entity.PrimaryColumnValue,
				processElementUId, conditionData, changedColumns, entityChangeType);
			if (!executeUpdate) {
				return;
			}
			try {
				// The change-type bit is OR-ed into the column's current value. If
				// the save fails, the listener row written just above is deleted again before the
				// exception is rethrown, so row and mask stay consistent.
				int processListeners = entity.GetTypedColumnValue<int>(ProcessListenersColumnName)
					| (int)entityChangeType;
				entity.SetColumnValue(ProcessListenersColumnName, processListeners);
				entity.UseAdminRights = false;
				entity.Save(false, true);
			} catch {
				_processEngineStrategy.RemoveProcessListener(entitySchema.Name, entitySchema.PrimaryColumn.Name,
					entity.PrimaryColumnValue, processElementUId, entityChangeType);
				throw;
			}
		}

		/// <summary>
		/// A schema unknown in the chosen workspace still has its listener row deleted, but no mask
		/// is touched. For a known schema the one-to-one parent chain is climbed to the root table,
		/// an Activity also has ProcessElementId cleared, and the strategy removes the row and the
		/// mask bit.
		/// </summary>
		public void RemoveProcessListener(Guid entityId, Guid entitySchemaUId, Guid processElementUId,
				EntityChangeType entityChangeType = EntityChangeType.Updated, Guid? workspaceId = null) {
			EntitySchema verticalRootSchema = workspaceId == null
				? EntitySchemaManager.FindInstanceByUId(entitySchemaUId)
				: EntitySchemaManager.FindInstanceFromMetaData(entitySchemaUId, Guid.Empty, workspaceId);
			if (verticalRootSchema == null) {
				_processEngineStrategy.RemoveProcessListener(null, null, entityId, processElementUId, entityChangeType);
				return;
			}
			while (verticalRootSchema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation) {
				verticalRootSchema = verticalRootSchema.ParentSchema;
			}
			if (verticalRootSchema.Name == "Activity") {
				GetActivityUpdate(entityId).Execute();
			}
			_processEngineStrategy.RemoveProcessListener(verticalRootSchema.Name,
				verticalRootSchema.PrimaryColumn.Name, entityId, processElementUId, entityChangeType);
		}

		/// <summary>
		/// Removes the listener row and mask bit, then unbinds the activity from the element:
		/// through the entity when a reminder flag is set, otherwise by a direct update that may
		/// also set the status. If unbinding changed nothing, the listener is added back so the
		/// activity keeps waiting on the element.
		/// </summary>
		public bool RemoveActivityProcessListener(Guid activityId, Guid processElUId, Guid activityStatusId) {
			_processEngineStrategy.RemoveProcessListener("Activity", IdParameterName, activityId, processElUId,
				EntityChangeType.Updated);
			bool isRemoved;
			if (ExistActivityRemindings(activityId)) {
				isRemoved = RemoveActivityProcessListenerWithRemindings(activityId, activityStatusId);
			} else {
				Update query = GetActivityUpdate(activityId);
				if (activityStatusId.IsNotEmpty()) {
					query.Set(StatusIdParameterName, new QueryParameter(StatusIdParameterName,
						activityStatusId, GuidDataValueType));
				}
				isRemoved = query.Execute() != 0;
			}
			if (!isRemoved) {
				AddProcessListener(activityId, ActivitySchemaUId, processElUId, null, null, EntityChangeType.Updated);
			}
			return isRemoved;
		}

		/// <summary>
		/// Completes the element through the strategy and returns only whether the next element is
		/// ready.
		/// </summary>
		public bool CompleteExecuting(Guid processElementUId, params object[] arguments) {
			return _processEngineStrategy.CompleteExecuting(UserConnection, processElementUId, arguments)
				.IsNextElementReady;
		}

		/// <summary>
		/// The id in the not-found message is formatted with braces and in upper case.
		/// </summary>
		public bool ExecuteProcessElementByUId(Guid processElementUId, params object[] parameters) {
			ProcessActivity processElement = FindProcessElementByUId(processElementUId);
			if (processElement == null) {
				var localizableNotFoundMessageTemplate = new LocalizableString(ResourceManagerName,
					"ProcessEngine.Exception.ElementNotFoundBy.UId");
				throw new ItemNotFoundException((string)localizableNotFoundMessageTemplate,
					processElementUId.ToString("B").ToUpper(CultureInfo.InvariantCulture));
			}
			return ExecuteProcessElement(processElement, parameters);
		}

		/// <summary>
		/// A finished owner is dropped from the request cache and the call reports true without
		/// running the element.
		/// </summary>
		public bool ExecuteProcessElement(ProcessActivity processElement, params object[] parameters) {
			if (processElement.Owner.Status == ProcessStatus.Done) {
				ActiveProcesses.Remove(processElement.OwnerUId);
				return true;
			}
			return ExecuteProcessFlowElement(processElement, parameters);
		}

		public bool ExecuteProcessFlowElement(
			ProcessFlowElement processElement,
			params object[] parameters) {

			// Execution goes through the owner process, which first actualizes the element and
			// then runs from it.
			Process.Process process = processElement.Owner;
			process.ActualizeProcessElement(processElement);
			return process.Execute(processElement, parameters);
		}

		/// <summary>
		/// Looks for the element first in SysProcessElementData, then in SysProcessElementLog,
		/// fetching only the SysProcess column; Guid.Empty and false when neither table has it.
		/// </summary>
		public bool TryGetSysProcessId(Guid processElementUId, out Guid sysProcessId) {
			var processElementData = new SysProcessElementData(UserConnection);
			var columnNames = new List<string>() { "SysProcess" };
			if (processElementData.FetchFromDB(IdParameterName, processElementUId, columnNames)) {
				sysProcessId = processElementData.SysProcessId;
				return true;
			}
			var processElementLog = new SysProcessElementLog(UserConnection);
			if (processElementLog.FetchFromDB(IdParameterName, processElementUId, columnNames)) {
				sysProcessId = processElementLog.SysProcessId;
				return true;
			}
			sysProcessId = Guid.Empty;
			return false;
		}

		public ProcessActivity FindProcessElementByUId(Guid processElementUId) {
			return FindProcessFlowElementByUId(processElementUId) as ProcessActivity;
		}

		/// <summary>
		/// Null when the element id is unknown; when the id is known but its process cannot be
		/// loaded, GetProcessByUId throws.
		/// </summary>
		public ProcessFlowElement FindProcessFlowElementByUId(Guid processElementUId) {
			Guid sysProcessId;
			return TryGetSysProcessId(processElementUId, out sysProcessId)
				? GetProcessByUId(sysProcessId.ToString(), true).FindFlowElementByUId(processElementUId)
				: null;
		}

		/// <summary>
		/// Null for an unknown element id; a known element whose process cannot be loaded makes
		/// GetProcessByUId throw.
		/// </summary>
		public Process.Process FindProcessByProcessElementUId(Guid processElementUId) {
			Guid sysProcessId;
			return TryGetSysProcessId(processElementUId, out sysProcessId) 
				? GetProcessByUId(sysProcessId.ToString(), true)
				: null;
		}

		public Process.Process GetProcessByElementUId(Guid elementUId) {
			Process.Process result = FindProcessByProcessElementUId(elementUId);
			if (result == null) {
				string messageTemplate = GetExceptionMessageProcessNotFoundByElementUId(elementUId);
				throw new ItemNotFoundException(messageTemplate);
			}
			return result;
		}

		/// <summary>
		/// Does nothing for a null or non-logging process or when the link already exists.
		/// Otherwise loads the record's primary display value, or only its primary key when the
		/// schema has no display column, and inserts a SysProcessEntity row stamped with the
		/// current user's time and id; the display value is empty without a display column.
		/// </summary>
		public void LinkProcessToEntity(Process.Process process, Guid entitySchemaUId, Guid entityId) {
			if (process == null || !process.IsLogging) {
				return;
			}
			if (GetIsSysProcessEntityExists(process.UId, entitySchemaUId, entityId)) {
				return;
			}
			var schema = UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemaUId);
			var entity = schema.CreateEntity(UserConnection);
			entity.UseAdminRights = false;
			if (schema.PrimaryDisplayColumn != null) {
				entity.FetchPrimaryInfoFromDB(schema.PrimaryColumn, entityId);
			} else {
				entity.FetchFromDB(schema.PrimaryColumn, entityId, new Collection<EntitySchemaColumn>(){schema.PrimaryColumn});
			}
			QueryParameterCollection parameters = SysProcessEntityInsert.Parameters;
			parameters.GetByName(SysProcessIdParameterName).Value = process.UId;
			parameters.GetByName(EntityIdParameterName).Value = entityId;
			parameters.GetByName(EntitySchemaUIdParameterName).Value = entitySchemaUId;
			parameters.GetByName(CreatedOnParameterName).Value = UserConnection.CurrentUser.GetCurrentDateTime();
			parameters.GetByName(CurrentUserIdParameterName).Value = UserConnection.CurrentUser.Id;
			parameters.GetByName(EntityDisplayValueParameterName).Value = schema.PrimaryDisplayColumn == null
				? string.Empty
				: entity.PrimaryDisplayColumnValue;
			SysProcessEntityInsert.Execute();
		}

		/// <summary>
		/// Uses the same exists-select as LinkProcessToEntity.
		/// </summary>
		public bool GetIsProcessLinkedToEntity(Process.Process process, Guid entitySchemaUId, Guid entityId) {
			return GetIsSysProcessEntityExists(process.UId, entitySchemaUId, entityId);
		}

		/// <summary>
		/// Uses the entity's own primary key and keeps only listeners whose column list meets the
		/// changed columns.
		/// </summary>
		public Collection<ProcessListener> GetProcessListeners(UserConnection userConnection, Entity entity,
				EntityChangeType changeType) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(entity, "entity");
			ValidateUtilities.CheckArgumentNull(entity.Schema, "entity.Schema");
			return GetProcessListeners(userConnection, entity, entity.PrimaryColumnValue, changeType, true);
		}

		/// <summary>
		/// Filters the cached start events of the entity's schema by change type and changed
		/// columns; conditions are checked later by ActualizeProcessSchemaListeners or
		/// RunProcesses. The returned listeners are the cached instances themselves.
		/// </summary>
		public Collection<ProcessSchemaListener> GetProcessSchemaListeners(Entity entity,
				EntityChangeType changeType) {
			ValidateUtilities.CheckArgumentNull(entity, "entity");
			EntitySchema entitySchema = entity.Schema;
			ValidateUtilities.CheckArgumentNull(entitySchema, "entity.Schema");
			var listeners = new Collection<ProcessSchemaListener>();
			if (!SysEntityPrcStartEvents.TryGetValue(entitySchema.UId, out List<ProcessSchemaListener> formProcessListeners)) {
				return listeners;
			}
			HashSet<Guid> columnUIds = GetChangedSchemaColumnUIds(entity);
			foreach (var listener in formProcessListeners) {
				string startEventChangedColumns = listener.ChangedColumns;
				if (listener.RecordChangetype == changeType &&
					GetIsColumnsChanged(columnUIds, entitySchema, startEventChangedColumns)) {
					listeners.Add(listener);
				}
			}
			return listeners;
		}

		/// <summary>
		/// Walks listeners from the end. For each one whose condition holds, the listener row is
		/// deleted and the item removed from the list before completion. A thrown exception is
		/// logged and leaves the listener removed with no descriptor; an Error result with no ready
		/// next element re-registers it. Readiness is read from the entity only until a descriptor
		/// reports it ready; later descriptors keep their own value.
		/// </summary>
		public Collection<ProcessDescriptor> ContinueExecuting(UserConnection userConnection, Entity entity,
				Collection<ProcessListener> processListeners) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(entity, "entity");
			EntitySchema entitySchema = entity.Schema;
			ValidateUtilities.CheckArgumentNull(entitySchema, "entity.Schema");
			ValidateUtilities.CheckArgumentNull(processListeners, "processListeners");
			bool isNextElementReady = false;
			var descriptors = new Collection<ProcessDescriptor>();
			int i = processListeners.Count;
			while (i > 0) {
				i--;
				ProcessListener listener = processListeners[i];
				if (!GetIsMatchCondition(userConnection, entity, listener.ConditionData)) {
					continue;
				}
				RemoveProcessListener(entity.PrimaryColumnValue, entitySchema.UId,
					listener.Id, listener.RecordChangetype);
				processListeners.RemoveAt(i);
				ProcessDescriptor descriptor;
				try {
					// ProcessEngineStrategy.CompleteExecuting is a Func taking object[], no params.
					descriptor = _processEngineStrategy.CompleteExecuting(userConnection, listener.Id, new object[] { entity });
					descriptors.Add(descriptor);
				} catch (Exception e) {
					WriteErrorOccurredWhenContinueExecutingElement(listener.Id, e);
					continue;
				}
				if (descriptor.ProcessStatus == ProcessStatus.Error && !descriptor.IsNextElementReady) {
					AddProcessListener(entity.PrimaryColumnValue, entitySchema.UId, listener);
					continue;
				}
				if (isNextElementReady) {
					continue;
				}
				isNextElementReady = GetIsNextElementReady(entity);
				descriptor.IsNextElementReady = isNextElementReady;
			}
			return descriptors;
		}

		/// <summary>
		/// Starts a process for every listener whose schema may run and whose condition matches,
		/// passing the record id; run failures are logged and skipped. Each descriptor reports
		/// readiness when the new process has waiting user tasks, and the process's properties are
		/// written after it starts.
		/// </summary>
		public Collection<ProcessDescriptor> RunProcesses(UserConnection userConnection, Entity entity,
				Collection<ProcessSchemaListener> listeners) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(entity, "entity");
			ValidateUtilities.CheckArgumentNull(listeners, "listeners");
			var descriptors = new Collection<ProcessDescriptor>();
			foreach (ProcessSchemaListener listener in listeners) {
				Guid processSchemaId = listener.ProcessSchemaId;
				if (!CheckCanRunProcessSchema(userConnection, listener.ManagerName, processSchemaId)
					|| !GetIsMatchCondition(userConnection, entity, listener.ConditionData)) {
					continue;
				}
				var settings = new ProcessRunnerSettings {
					SchemaId = processSchemaId,
					SchemaElementUId = listener.ProcessSchemaElementUId,
					EntityId = entity.PrimaryColumnValue
				};
				Process.Process process;
				try {
					process = RunProcess(listener.ManagerName, settings);
				} catch (Exception e) {
					Log.Error(e);
					continue;
				}
				if (process == null) {
					continue;
				}
				var descriptor = new ProcessDescriptor {
					UId = process.UId,
					ProcessStatus = process.Status,
					IsNextElementReady = process.WaitingUserTasks.Count > 0
				};
				descriptors.Add(descriptor);
				process.WritePropertiesData();
			}
			return descriptors;
		}

		/// <summary>
		/// Both ids must be non-empty. The run uses the manager named ProcessSchemaManager, and
		/// failures are logged rather than thrown.
		/// </summary>
		public void RunProcessByStartTimerEvent(Guid processSchemaId, Guid processSchemaElementUId) {
			ValidateUtilities.CheckArgumentEmpty(processSchemaId, nameof(processSchemaId));
			ValidateUtilities.CheckArgumentEmpty(processSchemaElementUId, nameof(processSchemaElementUId));
			var settings = new ProcessRunnerSettings {
				SchemaId = processSchemaId,
				SchemaElementUId = processSchemaElementUId
			};
			try {
				Process.Process process = RunProcess("ProcessSchemaManager", settings);
				if (process != null) {
					process.WritePropertiesData();
				}
			} catch (Exception e) {
				Log.Error(e);
			}
		}

		public Process.Process RunDcmProcess(Guid entityPrimaryColumnValue, DcmSchema dcmSchema) {
			return RunDcmProcess(entityPrimaryColumnValue, dcmSchema, null);
		}

		/// <summary>
		/// Cancels DCM cases on the record whose schema is not the enabled one and is itself
		/// disabled; nothing happens when the record's schema has no enabled DCM schema. Candidates
		/// are collected while the reader is open and cancelled afterwards, and rows without a
		/// process id or for the enabled schema are ignored.
		/// </summary>
		public void CancelNotEnabledDcmProcess(Guid entitySchemaUId, Guid entityId) {
			DcmSchema enabledDcmSchema = new DcmEntityUtilities(UserConnection)
				.FindEnabledDcmSchema(entitySchemaUId);
			if (enabledDcmSchema == null) {
				return;
			}
			Guid enabledProcessSchemaUId = enabledDcmSchema.UId;
			Select query = GetDcmDisabledProcessSelect(UserConnection);
			QueryParameterCollection parameters = query.Parameters;
			parameters.GetByName(EntityIdParameterName).Value = entityId;
			parameters.GetByName(EntitySchemaUIdParameterName).Value = entitySchemaUId;
			var casesToCancel = new List<Tuple<Guid, string>>();
			query.ExecuteReader(reader => {
				Guid processSchemaUId = reader.GetColumnValue<Guid>("ProcessSchemaUId");
				Guid processId = reader.GetColumnValue<Guid>("ProcessId");
				if (processId.IsEmpty() || enabledProcessSchemaUId == processSchemaUId) {
					return;
				}
				casesToCancel.Add(Tuple.Create(processSchemaUId, processId.ToString()));
			});
			foreach (Tuple<Guid, string> caseToCancel in casesToCancel) {
				// The case schema's own Enabled flag is checked again; enabled cases are left
				// running.
				var dcmScheme = DcmSchemaManager.GetItemByUId(caseToCancel.Item1);
				bool isEnabled = dcmScheme.GetPropertyValue<bool>(instance => instance.Enabled);
				if (isEnabled) {
					continue;
				}
				Process.Process process = FindProcessByUId(caseToCancel.Item2, true);
				if (process != null) {
					process.CancelExecution();
				}
			}
		}

		/// <summary>
		/// Starts each enabled DCM schema of the entity's schema whose filters match the record,
		/// unless a listener from the DCM manager is present, in which case an empty collection
		/// comes back.
		/// </summary>
		public Collection<Process.Process> RunDcmProcesses(Entity entity, IList<ProcessListener> listeners) {
			var processes = new Collection<Process.Process>();
			bool runDcmProcesses = listeners == null
				|| listeners.All(listener => listener.ManagerName != "DcmSchemaManager");
			if (!runDcmProcesses) {
				return processes;
			}

			var dcmEntityUtilities = new DcmEntityUtilities(UserConnection);
			IEnumerable<DcmSchema> dcmSchemas = dcmEntityUtilities.FindEnabledDcmSchemas(entity.Schema.UId);
			foreach (DcmSchema dcmSchema in dcmSchemas) {
				bool matchCondition = GetIsMatchCondition(UserConnection, entity, dcmSchema.Filters);
				if (!matchCondition) {
					continue;
				}
				Process.Process process = RunDcmProcess(entity.PrimaryColumnValue, dcmSchema, listeners);
				processes.Add(process);
			}
			return processes;
		}

		/// <summary>
		/// Does nothing when process reminders are off; any error while comparing dates or updating
		/// the notification is written to the process log instead of propagating.
		/// </summary>
		public void SynchronizeProcessNotification(IEntity activity, ProcessExecutingContext savingContext) {
			if (!GlobalAppSettings.UseProcessRemindings) {
				return;
			}
			try {
				ProcessElementNotification notification;
				bool updateRequired = GetIsNotificationUpdateRequired(activity, savingContext, out notification);
				if (updateRequired) {
					ProcessNotificationManager.Update(notification);
				}
			} catch (Exception e) {
				CommonProcessUtilities.ProcessLog.Error(e);
			}
		}

		/// <summary>
		/// Skips the query when the loaded mask shows no listeners for the change type. Otherwise
		/// reads the listener rows for the record and schema; with checkIsColumnChanged, rows whose
		/// column list misses every changed column are left out. Conditions are not evaluated here.
		/// </summary>
		public Collection<ProcessListener> GetProcessListeners(UserConnection userConnection, Entity entity,
			Guid entityId, EntityChangeType changeType, bool checkIsColumnChanged) {
			EntitySchema entitySchema = entity.Schema;
			var observeEventListeners = new Collection<ProcessListener>();
			var intChangeType = (int)changeType;
			if (SkipGetProcessListeners(entity, entitySchema, intChangeType)){
				return observeEventListeners;
			}
			Select query = GetSysEntityCommonPrcElSchemaSelect(userConnection);
			QueryParameterCollection parameters = query.Parameters;
			parameters.GetByName(EntityIdParameterName).Value = entityId;
			parameters.GetByName(RecordChangeTypeParameterName).Value = intChangeType;
			parameters.GetByName(EntitySchemaUIdParameterName).Value = entitySchema.UId;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader dataReader = query.ExecuteReader(dbExecutor)) {
					HashSet<Guid> columnUIds = GetChangedSchemaColumnUIds(entity);
					while (dataReader.Read()) {
						string changedColumns = dataReader.GetColumnValue<string>("ChangedColumns");
						if (!checkIsColumnChanged
							|| GetIsColumnsChanged(columnUIds, entitySchema, changedColumns)) {
							observeEventListeners.Add(new ProcessListener {
								Id = dataReader.GetColumnValue<Guid>(ProcessElementIdParameterName),
								ConditionData = dataReader.GetColumnValue<string>(ConditionDataParameterName),
								ChangedColumns = changedColumns,
								RecordChangetype = changeType,
								ManagerName = dataReader.GetColumnValue<string>(ManagerNameParameterName),
								ProcessSchemaUId = dataReader.GetColumnValue<Guid>("ProcessSchemaUId"),
								SysProcessDataId = dataReader.GetColumnValue<Guid>("SysProcessDataId")
							});
						}
					}
				}
			}
			return observeEventListeners;
		}

		/// <summary>
		/// Applies named parameter values to the element, then completes it through the default
		/// completion path rather than the strategy delegate.
		/// </summary>
		public ProcessDescriptor CompleteExecuting(ProcessActivity processElement,
				IReadOnlyDictionary<string, object> parameterValues, params object[] arguments) {
			ValidateUtilities.CheckArgumentNull(processElement, nameof(processElement));
			processElement.ApplyParameterValues(parameterValues);
			return CompleteExecuting(processElement, arguments);
		}

		#endregion

	}

}
