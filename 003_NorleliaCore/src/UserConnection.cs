namespace Norlelia.Core
{
	using Norlelia.Common;
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Runtime.Serialization;
	using System.Configuration;
	using System.Threading;
	using System.Security;
	using System.Data;
	using System.Reflection;
	using System.DirectoryServices.Protocols;
	using Norlelia.Core.DB;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DcmProcess;
	using Norlelia.Core.Entities;
	using Norlelia.Core.OperationLog;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;
	using Norlelia.Core.Profiles;
	using Norlelia.Core.Store;

	#region Class: UserConnection

	/// <summary>
	/// Controls user connections.
	/// </summary>
	[Serializable()]
	public class UserConnection : IDisposable, ISerializable {
		private const int MaxEntitySchemaNameDefLength = 30;

		#region Constructors

		/// <summary>
		/// Deserialization restores only the session-mode flags, the session id and the raw user
		/// row. The app connection, DB settings, executors and managers stay unset until
		/// AppConnection is assigned, which runs Initialize, and RestoreCurrentUserInfo or
		/// AuthenticatedInitialize rebuilds CurrentUser.
		/// </summary>
		protected UserConnection(SerializationInfo info, StreamingContext context) {
			_readRecordRightConditions = new ConcurrentDictionary<string, QueryCondition>();
			_editRecordRightConditions = new ConcurrentDictionary<string, QueryCondition>();
			_deleteRecordRightConditions = new ConcurrentDictionary<string, QueryCondition>();
			_isIsSessionStateModeInProcInitialized = info.GetBoolean("IsSessionStateModeInProcInitialized");
			_isSessionStateModeInProc = info.GetBoolean("IsSessionStateModeInProc");
			_sessionId = info.GetString("SessionId");
			_currentUserDataTable = (DataTable)info.GetValue("CurrentUser", typeof(DataTable));
		}

		/// <summary>
		/// The user manager provider is bound to this connection at construction.
		/// </summary>
		public UserConnection(AppConnection appConnection) {
			if (appConnection == null) {
				throw new ArgumentNullException("appConnection");
			}
			_appConnection = appConnection;
			_userManagerProvider = new ManagerProvider(appConnection) {
				UserConnection = this
			};
		}

		/// <summary>
		/// The finalizer passes false so executors are not closed from the finalizer thread. Only
		/// the disposed flag is set.
		/// </summary>
		~UserConnection() {
			Dispose(false);
		}

		#endregion

		#region Fields: Private

		private DataTable _currentUserDataTable;
		private bool _disposed;
		private bool _forceUseTimeZone;
		private CultureInfo _dateTimeFormat;
		private Func<DBExecutor> _processEngineDBExecutor;
		private bool _isMaxEntitySchemaNameLengthInitialized;
		private int _maxEntitySchemaNameLength = MaxEntitySchemaNameDefLength;

		private readonly object _lock = new object();

		private readonly ConcurrentDictionary<string, QueryCondition> _readRecordRightConditions =
			new ConcurrentDictionary<string, QueryCondition>();

		private readonly ConcurrentDictionary<string, QueryCondition> _editRecordRightConditions =
			new ConcurrentDictionary<string, QueryCondition>();

		private readonly ConcurrentDictionary<string, QueryCondition> _deleteRecordRightConditions =
			new ConcurrentDictionary<string, QueryCondition>();


		private readonly object _settingsValueSelectLocker = new object();
		private readonly object _userSessionLocker = new object();

		#endregion

		#region Constants: protected

		/// <summary>
		/// SysSettings table name in the DB.
		/// </summary>
		protected const string SysSettingsTableName = "SysSettings";

		/// <summary>
		/// SysSettingsValue table name in the DB.
		/// </summary>
		protected const string SysSettingsValueTableName = "SysSettingsValue";

		/// <summary>
		/// SysAdminUnit table name in the DB.
		/// </summary>
		protected const string SysAdminUnitTableName = "SysAdminUnit";

		/// <summary>
		/// SysSettings.Id column name in the DB.
		/// </summary>
		protected const string SysSettingsIdColumnName = "Id";

		/// <summary>
		/// SysSettings.Code column name in the DB.
		/// </summary>
		protected const string SysSettingsCodeColumnName = "Code";

		/// <summary>
		/// SysSettings.IsCacheable column name in the DB.
		/// </summary>
		protected const string SysSettingsIsCacheableColumnName = "IsCacheable";

		/// <summary>
		/// SysSettingsValue.SysAdminUnitId column name in the DB.
		/// </summary>
		protected const string SysSettingsValueSysAdminUnitIdColumnName = "SysAdminUnitId";

		/// <summary>
		/// SysSettingsValue.SysSettingsId column name in the DB.
		/// </summary>
		protected const string SysSettingsValueSysSettingsIdColumnName = "SysSettingsId";

		/// <summary>
		/// SysSettingsValue.ValueTypeName column name in the DB.
		/// </summary>
		protected const string SysSettingsValueTypeNameColumnName = "ValueTypeName";

		/// <summary>
		/// SysSettingsValue.Position column name in the DB.
		/// </summary>
		protected const string SysSettingsValuePositionColumnName = "Position";

		/// <summary>
		/// SysSettingsValue.TextValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueTextValueColumnName = "TextValue";

		/// <summary>
		/// SysSettingsValue.IntegerValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueIntegerValueColumnName = "IntegerValue";

		/// <summary>
		/// SysSettingsValue.FloatValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueFloatValueColumnName = "FloatValue";

		/// <summary>
		/// SysSettingsValue.BooleanValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueBooleanValueColumnName = "BooleanValue";

		/// <summary>
		/// SysSettingsValue.DateTimeValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueDateTimeValueColumnName = "DateTimeValue";

		/// <summary>
		/// SysSettingsValue.GuidValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueGuidValueColumnName = "GuidValue";

		/// <summary>
		/// SysSettingsValue.BinaryValue column name in the DB.
		/// </summary>
		protected const string SysSettingsValueBinaryValueColumnName = "BinaryValue";

		/// <summary>
		/// SysAdminUnit.Id column name in the DB.
		/// </summary>
		protected const string SysAdminUnitIdColumnName = "Id";

		/// <summary>
		/// SysAdminUnit.SysAdminUnitTypeValue column name in the DB.
		/// </summary>
		protected const string SysAdminUnitSysAdminUnitTypeValueColumnName = "SysAdminUnitTypeValue";

		/// <summary>
		/// SysAdminUnitInRole table name in the DB.
		/// </summary>
		protected const string SysAdminUnitInRoleTableName = "SysAdminUnitInRole";

		/// <summary>
		/// SysAdminUnitInRole.SysAdminUnitRoleId column name in the DB.
		/// </summary>
		protected const string SysAdminUnitInRoleSysAdminUnitRoleIdColumnName = "SysAdminUnitRoleId";

		/// <summary>
		/// SysAdminUnitInRole.SysAdminUnitId column name in the DB.
		/// </summary>
		protected const string SysAdminUnitInRoleSysAdminUnitIdColumnName = "SysAdminUnitId";

		private const string LastIsCurrentUserLoggedInCheckingTimeKey = "CheckingTime";
		private const string IsSessionStartLoggedKey = "IsSessionStartLogged";

		#endregion

		#region Properties: Private

		/// <summary>
		/// The first read in a session stores the current time as the last check.
		/// </summary>
		private DateTime LastIsCurrentUserLoggedInCheckingTime {
			get {
				var result = SessionData[LastIsCurrentUserLoggedInCheckingTimeKey];
				if (result == null) {
					result = DateTime.UtcNow;
					SessionData[LastIsCurrentUserLoggedInCheckingTimeKey] = result;
				}
				return (DateTime)result;
			}
			set {
				SessionData[LastIsCurrentUserLoggedInCheckingTimeKey] = value;
			}
		}

		private bool IsSessionStartLogged {
			get {
				return CacheStoreUtilities.GetValue(SessionData, IsSessionStartLoggedKey, false);
			}
			set {
				SessionData[IsSessionStartLoggedKey] = value;
			}
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Built once from the user's format code. It returns null while there is no code, and then
		/// SetCurrentUserCulture keeps the user's own formats.
		/// </summary>
		private CultureInfo DateTimeFormat {
			get {
				var culture = CurrentUser.DateTimeFormatCode;
				if (_dateTimeFormat == null && StringUtilities.IsNullOrEmpty(culture)) {
					return null;
				}
				return _dateTimeFormat ?? (_dateTimeFormat = CultureInfo.GetCultureInfo(culture));
			}
		}

		/// <summary>
		/// The CurrentUser.Id is used by default for the <see cref="SysSettingsValue"/> selection for the current user.
		/// The descendant can redefine the current user for the <see cref="SysSettingsValue"/> selection.
		/// By default, the role is added to the section root for the current user.
		/// </summary>
		protected virtual Guid CurrentUserForGetSysSettingsFromDB {
			get {
				return CurrentUser.Id;
			}
		}

		protected DBConfigurationSectionGroup DBSettings {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a list of cacheable <see cref="SysSettings"/> values in format:
		/// Dictionary{SysSettings.Code, Dictionary{<see cref="SysAdminUnit.Id"/>, Value}}.
		/// </summary>
		internal Dictionary<string, Dictionary<Guid, object>> CurrentAllCacheableSysSettingsValues {
			get {
				return
					CacheStoreUtilities.WithLocalCaching(ApplicationCache)["AllCacheableSysSettingsValues"] as
					Dictionary<string, Dictionary<Guid, object>>;
			}
			set {
				CacheStoreUtilities.SetOrRemoveValue(CacheStoreUtilities.WithLocalCaching(ApplicationCache),
					"AllCacheableSysSettingsValues", value);
			}
		}

		internal Func<DBExecutor> ProcessEngineDBExecutor {
			get {
				return _processEngineDBExecutor ?? (_processEngineDBExecutor = GetDefProcessEngineDBExecutor);
			}

			set {
				_processEngineDBExecutor = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// User connection of the current web request, kept in the session under "UserConnection";
		/// null outside a request or before login.
		/// </summary>
		public static UserConnection Current {
			get {
				return System.Web.HttpContext.Current?.Session?["UserConnection"] as UserConnection;
			}
		}

		/// <summary>
		/// A missing DB section or a configured 0 keeps the default of 30. The first read is
		/// cached, so a read made before Initialize stays at 30.
		/// </summary>
		public int MaxEntitySchemaNameLength {
			get {
				if (_isMaxEntitySchemaNameLengthInitialized) {
					return _maxEntitySchemaNameLength;
				}
				int result = (DBSettings == null) ? 0 : DBSettings.GeneralSection.MaxEntitySchemaNameLength;
				if (result != 0) {
					_maxEntitySchemaNameLength = result;
				}
				_isMaxEntitySchemaNameLengthInitialized = true;
				return _maxEntitySchemaNameLength;
			}
		}

		/// <summary>
		/// Gets the application manager provider.
		/// </summary>
		/// <value> The application manager provider. </value>
		public virtual ManagerProvider AppManagerProvider {
			get {
				return _appManagerProvider ?? (_appManagerProvider = _appConnection.AppManagerProvider);
			}
		}

		private ManagerProvider _appManagerProvider;

		/// <summary>
		/// Provides a connection to the application.
		/// </summary>
		public AppConnection AppConnection {
			get {
				return _appConnection;
			}
			// Setting the connection reruns the full Initialize, so AppSettings must be available
			// on the new value.
			set {
				_appConnection = value;
				Initialize();
			}
		}

		private AppConnection _appConnection;

		private ManagerProvider _userManagerProvider;
		/// <summary>
		/// Gets the user manager provider.
		/// </summary>
		/// <value> The user manager provider. </value>
		public ManagerProvider UserManagerProvider {
			get {
				return _userManagerProvider ?? (_userManagerProvider = new ManagerProvider(_appConnection) {
					UserConnection = this
				});
			}
		}

		public SysWorkspace Workspace {
			get {
				return AppConnection.Workspace;
			}
		}

		private Norlelia.Core.Entities.EntitySchemaManager _entitySchemaManager;

		/// <summary>
		/// Gets the entity schema manager.
		/// </summary>
		/// <value> The entity schema manager. </value>
		public virtual Norlelia.Core.Entities.EntitySchemaManager EntitySchemaManager {
			get {
				return _entitySchemaManager ?? (_entitySchemaManager =
					(Norlelia.Core.Entities.EntitySchemaManager)GetSchemaManager("EntitySchemaManager"));
			}
			protected internal set {
				_entitySchemaManager = value;
			}
		}

		private Norlelia.Core.Entities.SystemEntitySchemaManager _systemEntitySchemaManager;

		/// <summary>
		/// Gets the system entity schema manager.
		/// </summary>
		/// <value> The system entity schema manager. </value>
		public Norlelia.Core.Entities.SystemEntitySchemaManager SystemEntitySchemaManager {
			get {
				return _systemEntitySchemaManager ?? (_systemEntitySchemaManager =
					(Norlelia.Core.Entities.SystemEntitySchemaManager)GetSchemaManager("SystemEntitySchemaManager"));
			}
		}

		private DataValueTypeManager _dataValueTypeManager;

		/// <summary>
		/// Gets and sets the data type manager.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager {
			get {
				return _dataValueTypeManager ?? (_dataValueTypeManager =
					(DataValueTypeManager)AppManagerProvider.GetManager("DataValueTypeManager"));
			}
			internal set {
				_dataValueTypeManager = value;
			}
		}

		private SystemValueManager _systemValueManager;

		/// <summary>
		/// Gets and sets the system value manager.
		/// </summary>
		public SystemValueManager SystemValueManager {
			get {
				return _systemValueManager ?? (_systemValueManager =
					(SystemValueManager)AppManagerProvider.GetManager("SystemValueManager"));
			}
			internal set {
				_systemValueManager = value;
			}
		}

		private Norlelia.Core.Process.ProcessSchemaManager _processSchemaManager;

		/// <summary>
		/// Gets and sets the business process schema manager.
		/// </summary>
		public Norlelia.Core.Process.ProcessSchemaManager ProcessSchemaManager {
			get {
				return _processSchemaManager ?? (_processSchemaManager =
					(ProcessSchemaManager)GetSchemaManager("ProcessSchemaManager"));
			}
			internal set {
				_processSchemaManager = value;
			}
		}

		private Norlelia.Core.DcmProcess.DcmSchemaManager _dcmSchemaManager;

		/// <summary>
		/// Returns or sets the class which controls DCM processes.
		/// </summary>
		public Norlelia.Core.DcmProcess.DcmSchemaManager DcmSchemaManager {
			get {
				return _dcmSchemaManager ?? (_dcmSchemaManager =
					(DcmSchemaManager)GetSchemaManager("DcmSchemaManager"));
			}
			internal set {
				_dcmSchemaManager = value;
			}
		}

		private Norlelia.Core.Process.ProcessUserTaskSchemaManager _processUserTaskSchemaManager;

		/// <summary>
		/// Gets and sets the business process user task schema manager.
		/// </summary>
		public Norlelia.Core.Process.ProcessUserTaskSchemaManager ProcessUserTaskSchemaManager {
			get {
				return _processUserTaskSchemaManager ?? (_processUserTaskSchemaManager =
					(ProcessUserTaskSchemaManager)GetSchemaManager("ProcessUserTaskSchemaManager"));
			}
			internal set {
				_processUserTaskSchemaManager = value;
			}
		}

		private ImageListSchemaManager _imageListSchemaManager;

		/// <summary>
		/// Gets the image list schema manager.
		/// </summary>
		/// <value> The image list schema manager. </value>
		public ImageListSchemaManager ImageListSchemaManager {
			get {
				return _imageListSchemaManager ?? (_imageListSchemaManager =
					(ImageListSchemaManager)GetSchemaManager("ImageListSchemaManager"));
			}
		}

		private ValueListSchemaManager _valueListSchemaManager;

		/// <summary>
		/// Gets the value list schema manager.
		/// </summary>
		/// <value> The value list schema manager. </value>
		public ValueListSchemaManager ValueListSchemaManager {
			get {
				return _valueListSchemaManager ?? (_valueListSchemaManager =
					(ValueListSchemaManager)GetSchemaManager("ValueListSchemaManager"));
			}
		}

		private ClientUnitSchemaManager _clientUnitSchemaManager;

		/// <summary>
		/// Gets and sets the client unit schema manager.
		/// </summary>
		public ClientUnitSchemaManager ClientUnitSchemaManager {
			// Without the global flag, every read asks the workspace provider again instead of
			// keeping one manager.
			get {
				if (GlobalAppSettings.UseCachedClientUnitSchemaManager) {
					return _clientUnitSchemaManager ?? (_clientUnitSchemaManager =
						(ClientUnitSchemaManager)GetSchemaManager("ClientUnitSchemaManager"));
				}
				return (ClientUnitSchemaManager)GetSchemaManager("ClientUnitSchemaManager");
			}
		}

		private SourceCodeSchemaManager _sourceCodeSchemaManager;

		/// <summary>
		/// Gets the source code schema manager.
		/// </summary>
		public SourceCodeSchemaManager SourceCodeSchemaManager {
			get {
				return _sourceCodeSchemaManager ?? (_sourceCodeSchemaManager =
					(SourceCodeSchemaManager)GetSchemaManager("SourceCodeSchemaManager"));
			}
		}

		/// <summary>
		/// Gets the current application business process engine implementation for the active user session.
		/// </summary>
		public ProcessEngine ProcessEngine {
			get {
				return (ProcessEngine)IProcessEngine;
			}
		}

		private IProcessEngine _processEngine;

		/// <summary>
		/// Gets engine of secondary (current application) implementation of business processes for current user session.
		/// </summary>
		public IProcessEngine IProcessEngine {
			get {
				return _processEngine ?? (_processEngine = new ProcessEngine(this));
			}

			internal set {
				_processEngine = value;
			}
		}

		private bool _isProfileManagerInitialized;
		private ProfileManager _profileManager;

		public ProfileManager ProfileManager {
			get {
				if (_isProfileManagerInitialized) {
					return _profileManager;
				}
				_profileManager = new ProfileManager {
					ProfileSerializer = new JsonProfileSerializer(new JsonDataWriterSettings {
						WriteDefValues = false
					})
				};
				_isProfileManagerInitialized = true;
				return _profileManager;
			}
		}

		private DBSecurityEngine _dbSecurityEngine;

		/// <summary>
		/// Gets the security engine for the DB. 
		/// </summary>
		public virtual DBSecurityEngine DBSecurityEngine {
			get {
				return _dbSecurityEngine;
			}
			protected internal set {
				_dbSecurityEngine = value;
			}
		}

		private Type _dbExecutorType;

		/// <summary>
		/// Gets or sets the type of the database's executor.
		/// </summary>
		public virtual Type DBExecutorType {
			get {
				return _dbExecutorType;
			}
			// The value must derive from DBExecutor; DBExecutor itself is rejected because
			// IsSubclassOf is false for the same type.
			set {
				if (!value.IsSubclassOf(typeof(DBExecutor))) {
					throw new ArgumentException(new LocalizableString("Norlelia.Core",
						"DBExecutor.Exception.InvalidDBExecutorType"));
				}
				_dbExecutorType = value;
			}
		}

		/// <summary>
		/// Gets or sets the DB engine.
		/// </summary>
		public virtual DBEngine DBEngine {
			get;
			set;
		}

		private Norlelia.Core.DB.DBMetaEngine _dbMetaEngine;

		/// <summary>
		/// Gets or sets the meta database engine.
		/// </summary>
		public Norlelia.Core.DB.DBMetaEngine DBMetaEngine {
			get {
				return _dbMetaEngine ?? (_dbMetaEngine = GetInitializedDBMetaEngine());
			}
			internal set {
				_dbMetaEngine = value;
			}
		}

		private Norlelia.Core.DB.DBMetaScript _dbMetaScript;

		/// <summary>
		/// Gets and sets the database's meta-script.
		/// </summary>
		public virtual Norlelia.Core.DB.DBMetaScript DBMetaScript {
			get {
				return _dbMetaScript ?? (_dbMetaScript = GetInitializedDBMetaScript());
			}
			internal set {
				_dbMetaScript = value;
			}
		}

		/// <summary>
		/// Gets and sets the database type converter.
		/// </summary>
		public virtual DBTypeConverter DBTypeConverter {
			get;
			set;
		}

		private Norlelia.Core.Configuration.SysUserInfo _currentUser;

		/// <summary>
		/// Gets the current user data.
		/// </summary>
		public SysUserInfo CurrentUser {
			get {
				return _currentUser;
			}
			internal set {
				_currentUser = value;
			}
		}

		private LicHelper _licHelper;

		/// <summary>
		/// Gets the helper class for the license management.
		/// </summary>
		public virtual LicHelper LicHelper {
			get {
				if (_licHelper == null) {
					InitializeLicHelper(true);
				}
				return _licHelper;
			}
		}

		private Guid _rootAdminUnitGroupId;

		/// <summary>
		/// Gets the ID of the root group of administration unit.
		/// </summary>
		/// <exception cref="System.Security.SecurityException">In case of using a secondary system or site, it is not configured root organization.</exception>
		public virtual Guid RootAdminUnitGroupId {
			// An empty id means not loaded yet. An empty result from the DB throws and is not
			// cached, so every read retries.
			get {
				if (GuidUtilities.IsEmpty(_rootAdminUnitGroupId)) {
					_rootAdminUnitGroupId = GetRootAdminUnitGroupId(CurrentUser.ConnectionType);
					if (GuidUtilities.IsEmpty(_rootAdminUnitGroupId)) {
						throw new SecurityException(new LocalizableString("Norlelia.Core",
							"UserConnection.Exception.Failed.NoRootAdminGroup"));
					}
				}
				return _rootAdminUnitGroupId;
			}
		}

		private bool _isRootSSPAdminUnitGroupIdInitialized;
		private Guid _rootSSPAdminUnitGroupId = Guid.Empty;

		/// <summary>
		/// Gets or sets ID of the root portal group of the administrator unit.
		/// </summary>
		public virtual Guid RootSSPAdminUnitGroupId {
			// SSP users reuse RootAdminUnitGroupId, which throws when there is no root. For other
			// users an empty id can be cached here.
			get {
				if (_isRootSSPAdminUnitGroupIdInitialized) {
					return _rootSSPAdminUnitGroupId;
				}
				_rootSSPAdminUnitGroupId = CurrentUser.ConnectionType == UserType.SSP
					? RootAdminUnitGroupId
					: GetRootAdminUnitGroupId(UserType.SSP);
				_isRootSSPAdminUnitGroupIdInitialized = true;
				return _rootSSPAdminUnitGroupId;
			}
		}

		private string _sessionId;

		/// <summary>
		/// Session identifier.
		/// </summary>
		public string SessionId {
			get {
				return _sessionId;
			}
			set {
				_sessionId = value;
			}
		}

		private bool _isIsSessionStateModeInProcInitialized;
		private bool _isSessionStateModeInProc;

		/// <summary>
		/// Sessions are stored process memory on web-server.
		/// </summary>
		public bool IsSessionStateModeInProc {
			// Only a found mode is cached. A missing session id or missing configuration returns
			// false and is re-evaluated on the next read. The mode comparison is ordinal and
			// case-sensitive.
			get {
				if (_isIsSessionStateModeInProcInitialized) {
					return _isSessionStateModeInProc;
				}
				if (string.IsNullOrEmpty(SessionId)) {
					return false;
				}
				var appSettings = AppConnection.AppSettings;
				if (appSettings.RootConfiguration.SectionGroups.Count == 0) {
					return false;
				}
				var webSection = appSettings.RootConfiguration.SectionGroups["system.web"];
				if (webSection == null || webSection.Sections.Count == 0) {
					return false;
				}
				var mode = webSection.Sections["sessionState"].ElementInformation.Properties["mode"];
				if (mode == null) {
					return false;
				}
				var val = mode.Value.ToString();
				_isSessionStateModeInProc = string.Equals(val, "InProc");
				_isIsSessionStateModeInProcInitialized = true;
				return _isSessionStateModeInProc;
			}
		}

		private bool _isMaintainerInitialized;
		private string _maintainer;

		/// <summary>
		/// Code of application maintainer.
		/// </summary>
		public string Maintainer {
			// Read once per connection. A missing setting gives an empty string.
			get {
				if (_isMaintainerInitialized) {
					return _maintainer;
				}
				_isMaintainerInitialized = true;
				_maintainer = GetSettingsValue("Maintainer", String.Empty);
				return _maintainer;
			}
		}

		private bool _isSchemaNamePrefixInitialized;
		private string _schemaNamePrefix;

		/// <summary>
		/// Prefix of the schema name.
		/// </summary>
		public string SchemaNamePrefix {
			// The getter never sets the flag, so every read goes through the settings lookup until
			// the internal setter pins a value. A missing value reads as empty.
			get {
				object settingValue;
				if (!_isSchemaNamePrefixInitialized && TryGetSettingsValue("SchemaNamePrefix", out settingValue)) {
					_schemaNamePrefix = (string)settingValue;
				}
				return _schemaNamePrefix ?? String.Empty;
			}
			internal set {
				_schemaNamePrefix = value;
				_isSchemaNamePrefixInitialized = true;
			}
		}

		/// <summary>
		/// Gets the application cache (Cache level - Application).
		/// </summary>
		public virtual ICacheStore ApplicationCache {
			get {
				return Store.Store.Cache[CacheLevel.Application];
			}
		}

		/// <summary>
		/// Gets a cache of workspace (Cache level - Workspace).
		/// </summary>
		public virtual ICacheStore WorkspaceCache {
			get {
				return Store.Store.Cache[CacheLevel.Workspace];
			}
		}

		/// <summary>
		/// Gets the session cache (Cache level - Session).
		/// </summary>
		public virtual ICacheStore SessionCache {
			get {
				return Store.Store.Cache[CacheLevel.Session];
			}
		}

		/// <summary>
		/// Gets database cache (Cache level - Request).
		/// </summary>
		public virtual IDataStore RequestData {
			get {
				return Store.Store.Data[DataLevel.Request];
			}
		}

		/// <summary>
		/// Gets session storage (data level - Session).
		/// </summary>
		public virtual IDataStore SessionData {
			get {
				return Store.Store.Data[DataLevel.Session];
			}
		}

		/// <summary>
		/// Gets application storage (data level - Application).
		/// </summary>
		public virtual IDataStore ApplicationData {
			get {
				return Store.Store.Data[DataLevel.Application];
			}
		}

		/// <summary>
		/// Gets the resource storage.
		/// </summary>
		public IResourceStorage ResourceStorage {
			get {
				return Workspace.ResourceStorage;
			}
		}

		private DBMetaEngine GetInitializedDBMetaEngine() {
			var result = (DBMetaEngine)Activator.CreateInstance(DBSettings.GeneralSection.MetaEngineType);
			result.Initialize(this);
			return result;
		}

		private DBMetaScript GetInitializedDBMetaScript() {
			var result = (DBMetaScript)Activator.CreateInstance(DBSettings.GeneralSection.MetaScriptType);
			result.Initialize(this);
			return result;
		}

		private void InitializeDBEngine() {
			var engineType = DBSettings.GeneralSection.EngineType;
			DBEngine = (DBEngine)Activator.CreateInstance(engineType);
			DBEngine.Initialize(this, DBSettings);
		}

		/// <summary>
		/// These are static members of DBExecutor, so every connection in the process shares them
		/// and the last Initialize sets them. A connection string name missing from the
		/// configuration throws here.
		/// </summary>
		private void InitializeDBExecutor(AppConfigurationSectionGroup appSettings) {
			var generalSection = DBSettings.GeneralSection;
			DBExecutorType = generalSection.ExecutorType;
			DBExecutor.BinaryPackageSize = generalSection.BinaryPackageSize;
			DBExecutor.ConnectionString =
				appSettings.RootConfiguration
					.ConnectionStrings
					.ConnectionStrings[generalSection.ConnectionStringName].ConnectionString;
			DBExecutor.CurrentSchemaName = generalSection.CurrentSchemaName;
			DBExecutor.EnableSqlLog = generalSection.EnableSqlLog;
			DBExecutor.SqlLogQueryTimeElapsedThreshold = generalSection.SqlLogQueryTimeElapsedThreshold;
			DBExecutor.SqlLogRowsThreshold = generalSection.SqlLogRowsThreshold;
			DBExecutor.DBSessionSettings = generalSection.DBSessionSettings;
		}

		private void InitializeDBTypeConverter() {
			var typeConverterType = DBSettings.GeneralSection.TypeConverterType;
			DBTypeConverter = (DBTypeConverter)Activator.CreateInstance(typeConverterType);
			DBTypeConverter.Initialize(this);
		}

		/// <summary>
		/// Releases the resources occupied by the connection.
		/// </summary>
		/// <param name="disposing"> Whether the database executors are to be released. </param>
		private void Dispose(bool disposing) {
			// Repeated calls do nothing after the first.
			if (!_disposed) {
				if (disposing) {
					DisposeExecutors();
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Writes to the journal information about the beginning of session.
		/// </summary>
		private void LogSessionStart(string clientIP, string agent) {
			// The flag lives in session data, so each session inserts at most one SysUserSession
			// row. It is set only after the insert, so a failed insert is retried on the next
			// call.
			if (IsSessionStartLogged) {
				return;
			}
			lock (this) {
				var contactId = new QueryParameter("ContactId", CurrentUser.ContactId, "Guid");
				new Insert(this)
					.Into("SysUserSession")
					.Set("CreatedById", contactId).Set("ModifiedById", contactId)
					.Set("SysUserId", new QueryParameter("currentUserId", _currentUser.Id, "Guid"))
					.Set("SessionId", new QueryParameter("SessionId", SessionId, "ShortText"))
					.Set("SessionStartDate", new QueryParameter(DateTime.UtcNow))
					.Set("ClientIP", new QueryParameter("ClientIP", clientIP, "ShortText"))
					.Set("Agent", new QueryParameter("Agent", agent, "LongText"))
					.Execute();
			}
			IsSessionStartLogged = true;
			// Marks the unit LoggedIn, which CheckIsCurrentUserLoggedIn requires together with an
			// open session row.
			SetCurrentUserLoggedInValue(true);
			OperationLogger.Instance.LogUserLogin(this, CurrentUser.Name, clientIP);
		}

		/// <summary>
		/// Only acts when this session logged its start. Only rows still open are closed, so a
		/// second call keeps the first end time.
		/// </summary>
		private void LogSessionEnd(string sessionId, SessionEndMethod sessionEndMethod) {
			if (!IsSessionStartLogged) {
				return;
			}
			lock (_userSessionLocker) {
				new Update(this, "SysUserSession")
					.Set("SessionEndDate", new QueryParameter(DateTime.UtcNow))
					.Set("SessionEndMethod", new QueryParameter((int)sessionEndMethod))
					.Where("SessionId").IsEqual(new QueryParameter(sessionId))
					.And("SessionEndDate")
					.IsNull()
					.Execute();
			}
		}

		private void LogSessionEnd(SessionEndMethod sessionEndMethod) {
			LogSessionEnd(SessionId, sessionEndMethod);
		}

		private void SetCurrentUserLoggedInValue(bool isLoggedIn) {
			new Update(this, SysAdminUnitTableName)
				.Set("LoggedIn", new QueryParameter(isLoggedIn))
				.Where("Id").IsEqual(new QueryParameter(_currentUser.Id))
				.Execute();
		}

		/// <summary>
		/// Uses reflection to find the first loaded assembly whose full name starts with
		/// "System.Web". Through it, it calls the non-public static HttpRuntime.CacheInternal and
		/// removes the entry keyed by the session id with the prefix built here. GetType throws if
		/// HttpRuntime is missing. Callers only reach this when IsSessionStateModeInProc is true.
		/// </summary>
		private void TerminateSessionInProc(string sessionId) {
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly.FullName.IndexOf("System.Web", StringComparison.Ordinal) == 0) {
					var httpRuntime = assembly.GetType("System.Web.HttpRuntime", true, true);
					PropertyInfo fiCacheInternalProperty = httpRuntime.GetProperty("CacheInternal",
						BindingFlags.NonPublic | BindingFlags.Static);
					object cacheInternal = httpRuntime.InvokeMember("CacheInternal",
						BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null,
						new object[] { });
					fiCacheInternalProperty.PropertyType.InvokeMember("Remove",
						BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, cacheInternal,
						new object[] {
							"j" + sessionId
						});
					break;
				}
			}
		}

		/// <summary>
		/// The value column is the base DB type name plus "Value". For example, a type whose base
		/// type is named "Integer" reads IntegerValue, and Binary is read as bytes. Only SecureText
		/// goes through GetValueForLoad here; other rule types only get rule validation. The reader
		/// overload below always applies GetValueForLoad.
		/// </summary>
		private object GetCurrentSettingsValue(SysSettingsValue settingsValue) {
			var valueTypeName = settingsValue.GetTypedColumnValue<string>(SysSettingsValueTypeNameColumnName);
			var typeInstance = (DBDataValueType)DataValueTypeManager.GetInstanceByName(valueTypeName);
			var colName = typeInstance.GetBaseDBType().Name;
			object value = (string.CompareOrdinal(colName, "Binary") == 0)
				? settingsValue.GetBytesValue(colName + "Value")
				: settingsValue.GetColumnValue(colName + "Value");
			if (valueTypeName == "SecureText") {
				value = typeInstance.GetValueForLoad(this, value);
			} else if (SysSettingRuleUtilities.CheckIfTypeIsContainsInSysSettingRuleTypes(valueTypeName)) {
				string settingsCode = settingsValue.GetTypedColumnValue<string>(SysSettingsCodeColumnName);
				value = GetValidSettingValue(settingsCode, value);
			}
			return value;
		}

		/// <summary>
		/// One SysSettingsValue entity is reused for every row, so the processor must not keep a
		/// reference to it. When CheckIsSettingValueAvailable rejects a row, the processor is still
		/// called, with a null value and the entity not reloaded.
		/// </summary>
		private void ReadSettingsValues(Select settingsValueSelect, Action<SysSettingsValue, object> settingsProcessor) {
			var settingsValue = new SysSettingsValue(this);
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader reader = settingsValueSelect.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						object value = null;
						if (CheckIsSettingValueAvailable(reader)) {
							settingsValue.Load(reader);
							value = GetCurrentSettingsValue(settingsValue);
						}
						settingsProcessor.Invoke(settingsValue, value);
					}
				}
			}
		}

		/// <summary>
		/// Loads every cacheable setting for all admin units into one dictionary: setting code,
		/// then unit id, then value. Rows come sorted by code and then Position, and only the first
		/// row per unit is kept. For example, if unit A has values at positions 1 and 3, the value
		/// at position 1 is stored.
		/// </summary>
		private Dictionary<string, Dictionary<Guid, object>> GetAllCacheableSettingsValuesFromDB() {
			Select select = GetSettingsQueryColumns(new Select(this));
			select = GetSettingsQueryJoin(select);
			select = GetIsCacheableSettingsQueryFilter(select.Where());
			select = select.OrderByAsc(SysSettingsCodeColumnName)
				.OrderByAsc(SysSettingsValuePositionColumnName) as Select;
			var result = new Dictionary<string, Dictionary<Guid, object>>();
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						var code = reader.GetColumnValue<string>(SysSettingsCodeColumnName);
						if (!result.ContainsKey(code)) {
							result.Add(code, new Dictionary<Guid, object>());
						}
						var adminUnitDictionary = result[code];
						var adminUnitId = reader.GetColumnValue<Guid>(SysSettingsValueSysAdminUnitIdColumnName);
						if (!adminUnitDictionary.ContainsKey(adminUnitId)) {
							var value = GetCurrentSettingsValue(reader, code);
							adminUnitDictionary.Add(adminUnitId, value);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The name match is case-insensitive through UPPER on both sides. ClientIP is selected as
		/// a constant column so it travels inside the DataTable, survives serialization, and is
		/// reused by RefreshCurrentUserInfo. Only the first row is used. No row throws the same
		/// login failure as a wrong password.
		/// </summary>
		private DataTable GetUserInfo(string userName, TimeZoneInfo timeZoneInfo, string clientIP) {
			DataTable currentUser;
			Select select = new Select(this)
				.Column("User", "Id").Column("User", "ModifiedOn").Column("User", "CreatedOn")
				.Column("User", "CreatedById")
				.Column("User", "ModifiedById")
				.Column("User", "Name")
				.Column("User", "ParentRoleId")
				.Column("User", "Description")
				.Column("User", "IsDirectoryEntry")
				.Column("User", "UserPassword")
				.Column("User", "ContactId")
				.Column("User", "Active")
				.Column("User", SysAdminUnitSysAdminUnitTypeValueColumnName)
				.Column("User", "TimeZoneId")
				.Column("User", "SysCultureId").As("SysCultureId")
				.Column("SysCulture", "Name").As("SysCultureName")
				.Column("Contact", "Name").As("ContactName")
				.Column("Contact", "AccountId")
				.Column("Contact", "PhotoId")
				.Column("Account", "Name").As("AccountName")
				.Column("User", "SourceControlLogin")
				.Column("User", "SourceControlPassword")
				.Column("User", "PasswordExpireDate")
				.Column("User", "ConnectionType")
				.Column(Column.Parameter(clientIP, "Text")).As("ClientIP")
				.Column("User", "ForceChangePassword")
				.Column("SysLanguage", SysSettingsCodeColumnName).As("DateTimeFormatCode")
				.From(SysAdminUnitTableName).As("User")
			.LeftOuterJoin("Contact").On("Contact", "Id").IsEqual("User", "ContactId")
			.LeftOuterJoin("Account").On("Account", "Id").IsEqual("Contact", "AccountId")
			.LeftOuterJoin("SysCulture").On("SysCulture", "Id").IsEqual("User", "SysCultureId")
			.LeftOuterJoin("SysLanguage").On("SysLanguage", "Id").IsEqual("User", "DateTimeFormatId")
				.Where(Func.Upper("User", "Name")).IsEqual(Func.Upper(Column.Parameter(userName))) as Select;
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					currentUser = reader.ReadToDataTable("CurrentUser");
				}
			}
			if (currentUser.Rows.Count == 0) {
				throw new SecurityException(new LocalizableString("Norlelia.Core",
					"UserConnection.Exception.Failed.LoginForUser"));
			}
			var row = currentUser.Rows[0];
			SetUserTimeZone(row, timeZoneInfo);
			return currentUser;
		}

		/// <summary>
		/// Clears LoggedIn only when the user has no SysUserSession row left without an end date.
		/// </summary>
		private void CheckUserLoggedOut(Guid userId) {
			Select select = new Select(this)
				.Top(1)
				.Column("Id").From("SysUserSession")
				.Where("SysUserId").IsEqual(new QueryParameter(userId))
				.And("SessionEndDate").IsNull() as Select;
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader dataReader = select.ExecuteReader(dbExecutor)) {
					if (!dataReader.Read()) {
						new Update(this, SysAdminUnitTableName)
							.Set("LoggedIn", new QueryParameter(false))
							.Where("Id").IsEqual(new QueryParameter(userId))
							.Execute();
					}
				}
			}
		}

		/// <summary>
		/// When forced, the caller's zone replaces the stored one. Otherwise only a blank stored id
		/// falls back to the default, because GetIsTimeZoneValid throws on an unknown id instead of
		/// returning false.
		/// </summary>
		private void SetUserTimeZone(DataRow row, TimeZoneInfo timeZoneInfo) {
			if (_forceUseTimeZone) {
				row["TimeZoneId"] = timeZoneInfo.Id;
				return;
			}
			string tzId = row["TimeZoneId"].ToString();
			if (!GetIsTimeZoneValid(tzId)) {
				row["TimeZoneId"] = GetDefaultTimeZone(timeZoneInfo);
			}
		}

		/// <summary>
		/// With no rules configured, the value is returned unchanged. Otherwise only the rules
		/// keyed by this code are applied.
		/// </summary>
		private object GetValidSettingValue(string code, object value) {
			if (AppConnection.SysSettingRules.IsNullOrEmpty()) {
				return value;
			}
			IEnumerable<SysSettingRule> rules = AppConnection.SysSettingRules.Where(rule => rule.Key == code);
			value = SysSettingRuleUtilities.GetValidSettingValue(rules, code, value);
			return value;
		}

		/// <summary>
		/// Unlike the entity overload, this always passes the raw column through GetValueForLoad,
		/// then applies setting rules for rule-checked types.
		/// </summary>
		private object GetCurrentSettingsValue(IDataReader dr, string code) {
			var valueTypeName = dr.GetColumnValue<string>(SysSettingsValueTypeNameColumnName);
			var dbValueTypeInstance = (DBDataValueType)DataValueTypeManager.GetInstanceByName(valueTypeName);
			var colName = dbValueTypeInstance.GetBaseDBType().Name;
			var value = dr[colName + "Value"];
			object dbValue = dbValueTypeInstance.GetValueForLoad(this, value);
			if (SysSettingRuleUtilities.CheckIfTypeIsContainsInSysSettingRuleTypes(valueTypeName)) {
				dbValue = GetValidSettingValue(code, dbValue);
			}
			return dbValue;
		}

		private object GetSettingsValueByCodeFromDB(string settingsCode, out bool valueExists) {
			Select select = GetSettingsQueryColumns(new Select(this));
			select = GetSettingsQueryJoin(select);
			select = GetCodeSettingsQueryFilter(select.Where(), settingsCode);
			select = select.OrderByAsc(SysSettingsValuePositionColumnName) as Select;
			bool isCacheable = false;
			bool isSettingsAvailable = IsSettingsAvailable(settingsCode);
			var adminUnitDictionary = new Dictionary<Guid, object>();
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						// IsCacheable belongs to SysSettings, so it is the same on every row; it
						// is read once, from the first row. While nothing has been added yet,
						// every row re-reads it, but only the first row can reach this point.
						if (adminUnitDictionary.Count == 0) { // read first row
							isCacheable = reader.GetColumnValue<bool>(SysSettingsIsCacheableColumnName);
						}
						// A setting that is neither cacheable nor available stops after one row.
						// There is nothing to cache and nothing to return.
						if (!isCacheable && !isSettingsAvailable) {
							break;
						}
						var adminUnitId = reader.GetColumnValue<Guid>(SysSettingsValueSysAdminUnitIdColumnName);
						if (!adminUnitDictionary.ContainsKey(adminUnitId)) {
							var value = GetCurrentSettingsValue(reader, settingsCode);
							adminUnitDictionary.Add(adminUnitId, value);
						}
					}
				}
			}
			// Only refreshes this one code inside an already loaded cache. When the cache is not
			// loaded yet, nothing is created here; TryGetSettingsValueFromCache loads it whole on
			// first use.
			if (isCacheable) {
				var cacheableValues = CurrentAllCacheableSysSettingsValues;
				if (cacheableValues != null) {
					cacheableValues[settingsCode] = adminUnitDictionary;
					CurrentAllCacheableSysSettingsValues = cacheableValues;
				}
			}
			// When the setting is unavailable, valueExists is false even though the row was read
			// and may have been cached.
			if (isSettingsAvailable) {
				object value;
				valueExists = TryGetSettingsValueForAdminUnit(adminUnitDictionary, out value);
				return value;
			}
			valueExists = false;
			return null;
		}

		private void ReadCurrentUserInfo(string userName, TimeZoneInfo timeZone, string clientIP) {
			_currentUserDataTable = GetUserInfo(userName, timeZone, clientIP);
			RestoreCurrentUserInfo();
		}

		private string GetTimeZoneCode(Guid timeZoneId) {
			var select = new Select(this).Column(SysSettingsCodeColumnName).From("TimeZone")
				.Where("Id").IsEqual(Column.Parameter(timeZoneId)) as Select;
			return select.ExecuteScalar<string>();
		}

		/// <summary>
		/// For the current user this goes through the cached path. For any other unit, the query
		/// takes the value with the lowest Position among SysSettingsValue rows whose unit is one
		/// of the roles the given unit belongs to, per SysAdminUnitInRole. If several rows share
		/// that position, the last one read wins.
		/// </summary>
		private object InternalGetSettingsValue(Guid adminUnitId, string settingsCode) {
			if (adminUnitId.Equals(CurrentUser.Id)) {
				return GetSettingsValue(settingsCode);
			}
			Select position = new Select(this)
				.Column(Func.Min(SysSettingsValuePositionColumnName))
					.From(SysSettingsValueTableName).As("MinPosition")
					.Where("MinPosition", SysSettingsValueSysSettingsIdColumnName)
						.IsEqual(SysSettingsTableName, "Id").And()
				.Exists(new Select(this)
					.Column(Column.Const(1))
						.From(SysAdminUnitInRoleTableName)
						.Where(SysAdminUnitInRoleTableName, "SysAdminUnitId")
							.IsEqual(Column.Parameter(adminUnitId)).And(SysAdminUnitInRoleTableName,
								SysAdminUnitInRoleSysAdminUnitRoleIdColumnName)
							.IsEqual("MinPosition", "SysAdminUnitId")) as Select;
			Select select = new Select(this)
				.Column(SysSettingsTableName, SysSettingsCodeColumnName)
				.Column(SysSettingsTableName, SysSettingsIsCacheableColumnName)
				.Column(SysSettingsTableName, "IsSSPAvailable")
				.Column(SysSettingsTableName, SysSettingsValueTypeNameColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueTextValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueIntegerValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueFloatValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueBooleanValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueDateTimeValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueGuidValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueBinaryValueColumnName)
					.From(SysSettingsTableName)
					.InnerJoin(SysSettingsValueTableName).On(SysSettingsTableName, "Id")
						.IsEqual(SysSettingsValueTableName, SysSettingsValueSysSettingsIdColumnName)
					.Where(SysSettingsValueTableName, SysSettingsValuePositionColumnName)
						.IsEqual(position).And(SysSettingsTableName, SysSettingsCodeColumnName)
						.IsEqual(Column.Parameter(settingsCode)).And().Exists(new Select(this)
						.Column(Column.Const(1)).From(SysAdminUnitInRoleTableName)
							.Where(SysAdminUnitInRoleTableName, "SysAdminUnitId").IsEqual(Column.Parameter(adminUnitId))
							.And(SysAdminUnitInRoleTableName, SysAdminUnitInRoleSysAdminUnitRoleIdColumnName)
							.IsEqual(SysSettingsValueTableName, "SysAdminUnitId")) as Select;
			object result = null;
			bool settingExist = false;
			ReadSettingsValues(select, (setting, val) => {
				settingExist = true;
				result = val;
			});
			if (settingExist) {
				return result;
			}
			// A setting with no row for any of the unit's roles throws. It never returns a
			// default.
			throw new Norlelia.Common.ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"UserConnection.Exception.SettingsByCodeNotFound"), settingsCode);
		}

		/// <summary>
		/// Returns null both when no default row exists and when the stored value is null. With
		/// several default rows, the last one read wins.
		/// </summary>
		private object FindDefSettingsValueWithoutCaching(string settingsCode) {
			var select = new Select(this)
				.Column(SysSettingsTableName, SysSettingsCodeColumnName)
				.Column(SysSettingsTableName, SysSettingsIsCacheableColumnName)
				.Column(SysSettingsTableName, SysSettingsValueTypeNameColumnName).Column(SysSettingsTableName, "IsSSPAvailable")
				.Column(SysSettingsValueTableName, SysSettingsValueTextValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueIntegerValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueFloatValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueBooleanValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueDateTimeValueColumnName)
				.Column(SysSettingsValueTableName, SysSettingsValueGuidValueColumnName)
					.Column(SysSettingsValueTableName, SysSettingsValueBinaryValueColumnName)
					.From(SysSettingsTableName)
					.InnerJoin(SysSettingsValueTableName).On(SysSettingsTableName, "Id")
						.IsEqual(SysSettingsValueTableName, SysSettingsValueSysSettingsIdColumnName)
					.Where(SysSettingsTableName, SysSettingsCodeColumnName).IsEqual(Column.Parameter(settingsCode))
						.And(SysSettingsValueTableName, "IsDef").IsEqual(Column.Parameter(true)) as Select;
			object result = null;
			ReadSettingsValues(select, (setting, value) => {
				result = value;
			});
			return result;
		}

		/// <summary>
		/// Creates a new, connected executor on every call. It is not stored in _dbExecutors, so
		/// DisposeExecutors never closes it, and the caller owns it.
		/// </summary>
		private DBExecutor GetDefProcessEngineDBExecutor() {
			var executor = (DBExecutor)Activator.CreateInstance(DBExecutorType, this);
			executor.EnsureDBConnection();
			return executor;
		}

		/// <summary>
		/// Picks a value for the current user from a per-unit dictionary. The join walks the
		/// dictionary in its own order, and the loaders fill it in ascending Position. First()
		/// therefore takes the earliest added entry whose unit is among the user's units. A null
		/// unit collection, or no match, returns false with a null value.
		/// </summary>
		private bool TryGetSettingsValueForAdminUnit(
			Dictionary<Guid, object> adminUnitAndValueDictionary,
			out object value) {
			Collection<Guid> adminUnitCollection = GetUserAdminUnitCollection();

			if (adminUnitCollection != null) {
				{
					var userAdminUnitValue =
						from x in adminUnitAndValueDictionary
						join y in adminUnitCollection
						on x.Key equals y
						select x.Value;
					if (userAdminUnitValue.Any()) {
						value = userAdminUnitValue.First();
						return true;
					}
				}
			}
			value = null;
			return false;
		}

		#endregion

		#region Methods: Protected

		protected virtual void ClearUserLicenseCache() {
			AppConnection.LicManager.ClearUserLicenseCache(CurrentUser.Id);
		}

		/// <summary>
		/// Closes every executor but leaves the entries in _dbExecutors. A later EnsureDBConnection
		/// gets the same instance back and reconnects it.
		/// </summary>
		protected virtual void DisposeExecutors() {
			foreach (var queryKind in _dbExecutors.Keys.ToList()) {
				DBExecutor dbExecutor;
				if (_dbExecutors.TryGetValue(queryKind, out dbExecutor)) {
					dbExecutor.Close();
					dbExecutor = null;
				}
			}
		}

		/// <summary>
		/// Hook for subclasses. Returning false hides a setting from both the cache and the DB
		/// path.
		/// </summary>
		protected virtual bool IsSettingsAvailable(string code) {
			return true;
		}

		/// <summary>
		/// Adds necessary query columns for <see cref="SysSettingsValue"/> loading.
		/// </summary>
		/// <param name="select"> Query instance for adding query columns. </param>
		/// <returns> Updated query instance with query columns. </returns>
		protected Select GetSettingsQueryColumns(Select select) {
			Select result = select.Column(SysSettingsCodeColumnName)
				.Column(SysSettingsValueTypeNameColumnName)
				.Column(SysSettingsIsCacheableColumnName)
				.Column(SysSettingsValuePositionColumnName)
				.Column(SysSettingsValueSysAdminUnitIdColumnName)
				.Column(SysSettingsValueTextValueColumnName)
				.Column(SysSettingsValueIntegerValueColumnName)
				.Column(SysSettingsValueFloatValueColumnName)
				.Column(SysSettingsValueBooleanValueColumnName)
				.Column(SysSettingsValueDateTimeValueColumnName)
				.Column(SysSettingsValueGuidValueColumnName)
				.Column(SysSettingsValueBinaryValueColumnName);
			// Hook for subclasses to add columns after the standard ones, for use in
			// CheckIsSettingValueAvailable.
			AddSettingsAdditionalColumns(result);
			return result;
		}

		/// <summary>
		/// Adds necessary query source for <see cref="SysSettings"/> tabsles loading.
		/// </summary>
		/// <param name="select"> Query instance for adding a query source. </param>
		/// <returns> Updated query instance with a query source. </returns>
		protected Select GetSettingsQueryJoin(Select select) {
			return select.From(SysSettingsTableName)
				.InnerJoin(SysSettingsValueTableName).On(SysSettingsTableName, "Id")
					.IsEqual(SysSettingsValueTableName, SysSettingsValueSysSettingsIdColumnName) as Select;
		}

		/// <summary>
		/// Adds necessary filter for the cacheable <see cref="SysSettingsValue"/>.
		/// </summary>
		/// <param name="condition"> Query predicate instance for adding a query filter. </param>
		/// <returns> Updated query instance with a query filter. </returns>
		protected Select GetIsCacheableSettingsQueryFilter(QueryCondition condition) {
			// The filter is wrapped in a block so conditions added by callers combine with it as
			// one term.
			return condition.OpenBlock(SysSettingsTableName, SysSettingsIsCacheableColumnName)
				.IsEqual(Column.Parameter(true)).CloseBlock() as Select;
		}

		/// <summary>
		/// Adds necessary filter by <see cref="SysSettingsValue"/> code.
		/// </summary>
		/// <param name="condition"> Query predicate instance for adding a query filter. </param>
		/// <param name="settingsCode"> Query filter value. </param>
		/// <returns> Updated query instance with a query filter. </returns>
		protected Select GetCodeSettingsQueryFilter(QueryCondition condition, String settingsCode) {
			return condition.OpenBlock(SysSettingsTableName, SysSettingsCodeColumnName)
				.IsEqual(Column.Parameter(settingsCode)).CloseBlock() as Select;
		}

		#endregion

		/// <summary>
		/// Initializes the helper class for license management.
		/// </summary>
		/// <param name="throwLicExceptions"> Whether license exceptions are to be thrown. </param>
		internal void InitializeLicHelper(bool throwLicExceptions) {
			// LicException passes through; anything else is wrapped as an uninitialized-helper
			// error. Under a NorleliaPrincipal the helper is either built per connection with the
			// optimization flag, or shared per user id through LicManager. A shared helper is
			// rebound to this connection and re-initialized when it has no operations outside demo
			// mode. Other principals always get a fresh, unshared helper.
			try {
				LicManager licManager = AppConnection.LicManager;
				if (Thread.CurrentPrincipal is NorleliaPrincipal) {
					if (GlobalAppSettings.UseLicenseOptimization) {
						_licHelper = licManager.GetInitializedLicHelper(this, throwLicExceptions);
					} else {
						_licHelper = licManager.GetLicHelper(CurrentUser.Id);
						if (_licHelper == null) {
							_licHelper = licManager.CreateLicHelper(this, throwLicExceptions);
							AppConnection.LicManager.SetLicHelper(CurrentUser.Id, _licHelper);
						} else {
							_licHelper.UserConnection = this;
							if ((_licHelper.LicOperations.Count == 0) && !AppConnection.IsDemoMode) {
								_licHelper.Initialize(throwLicExceptions);
							}
						}
					}
				} else {
					_licHelper = licManager.CreateLicHelper(this, throwLicExceptions);
				}
			} catch (Exception e) {
				if (e is LicException) {
					throw;
				}
				throw new Norlelia.Common.InvalidObjectStateException(new LocalizableString(
					"Norlelia.Core", "LicHelper.Exception.LicHelperNotInitialized"), e);
			}
		}

		internal virtual bool TryCheckLicense() {
			return LicHelper.GetHasOperationLicense("Login");
		}

		/// <summary>
		/// Login is allowed only when the license grants the "Login" operation.
		/// </summary>
		internal virtual void CheckLicense() {
			if (!TryCheckLicense()) {
				throw new LicException(new LocalizableString("Norlelia.Core",
					"UserConnection.Exception.Failed.InactiveLicense"));
			}
		}

		/// <summary>
		/// Gets the executor of the process engine' process.
		/// </summary>
		/// <returns> The executor of the process engine' process. </returns>
		internal virtual DBExecutor GetProcessEngineDBExecutor() {
			return ProcessEngineDBExecutor();
		}

		internal virtual object GetSettingsValue(Guid adminUnitId, string settingsCode) {
			return InternalGetSettingsValue(adminUnitId, settingsCode);
		}

		/// <summary>
		/// Checks the current user directly in the DB, bypassing the cache. It is true when a row
		/// exists at the lowest Position among the user's roles.
		/// </summary>
		internal virtual bool GetSettingsValueExists(string settingsCode) {
			var select = new Select(this)
				.Column(Func.Min(SysSettingsValuePositionColumnName))
					.From(SysSettingsValueTableName).As("MinPosition")
					.Where("MinPosition", SysSettingsValueSysSettingsIdColumnName)
						.IsEqual(SysSettingsTableName, "Id").And()
				.Exists(new Select(this)
					.Column(Column.Const(1))
						.From(SysAdminUnitInRoleTableName)
						.Where(SysAdminUnitInRoleTableName, "SysAdminUnitId")
							.IsEqual(Column.Parameter(CurrentUser.Id)).And(SysAdminUnitInRoleTableName,
								SysAdminUnitInRoleSysAdminUnitRoleIdColumnName)
							.IsEqual("MinPosition", "SysAdminUnitId")) as Select;
			Select selectWithExists = new Select(this)
				.Column(SysSettingsTableName, SysSettingsCodeColumnName)
					.From(SysSettingsTableName)
					.InnerJoin(SysSettingsValueTableName).On(SysSettingsTableName, "Id")
						.IsEqual(SysSettingsValueTableName, SysSettingsValueSysSettingsIdColumnName)
					.Where().Exists(new Select(this)
						.Column(Column.Const(1)).From(SysAdminUnitInRoleTableName)
							.Where(SysAdminUnitInRoleTableName, "SysAdminUnitId").IsEqual(Column.Parameter(CurrentUser.Id))
							.And(SysAdminUnitInRoleTableName, SysAdminUnitInRoleSysAdminUnitRoleIdColumnName)
							.IsEqual(SysSettingsValueTableName, "SysAdminUnitId")).And(SysSettingsValueTableName,
							SysSettingsValuePositionColumnName).IsEqual(select)
						.And(SysSettingsTableName, SysSettingsCodeColumnName).IsEqual(Column.Parameter(settingsCode)) as Select;
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader dataReader = selectWithExists.ExecuteReader(dbExecutor)) {
					return dataReader.Read();
				}
			}
		}

		/// <summary>
		/// A stored null is returned as null. Only a missing setting throws.
		/// </summary>
		internal object GetSettingsValue(string settingsCode) {
			object value;
			if (TryGetSettingsValue(settingsCode, out value)) {
				return value;
			}
			throw new ItemNotFoundException(string.Format(new LocalizableString(
				"Norlelia.Core", "UserConnection.Exception.SettingsByCodeNotFound"),
				settingsCode));
		}

		/// <summary>
		/// A null value becomes default(T). A boxed value must be exactly T: for example, a stored
		/// int read as long throws InvalidCastException.
		/// </summary>
		internal T GetSettingsValue<T>(string settingsCode) {
			object value = GetSettingsValue(settingsCode);
			return value == null ? default(T) : (T)value;
		}

		/// <summary>
		/// defaultValue is used only when the setting is not found. A found null returns
		/// default(T): GetSettingsValue("X", 5) with a stored null returns 0.
		/// </summary>
		internal T GetSettingsValue<T>(string settingsCode, T defaultValue) {
			object value;
			if (TryGetSettingsValue(settingsCode, out value)) {
				if (value == null) {
					return default(T);
				}
				return (T)value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Get query filter conditions for records with read rights.
		/// </summary>
		/// <param name="owner"> Rule owner - entity object or cover. </param>
		/// <param name="schema"> Entity schema. </param>
		/// <param name="schemaAlias"> Alias for the entity schema. </param>
		/// <returns> Query filter conditions. </returns>
		internal QueryCondition GetReadRecordRightConditions(string owner, EntitySchema schema, string schemaAlias) {
			// The cached condition is one shared instance per key. Its LogicalOperation is reset
			// to None on each hit, so a value set by an earlier caller does not carry over. Null
			// results are cached as well.
			string schemaName = schema.Name;
			string key = owner + schemaName + schemaAlias;
			QueryCondition result;
			if (_readRecordRightConditions.TryGetValue(key, out result)) {
				if (result != null) {
					result.LogicalOperation = LogicalOperation.None;
				}
				return result;
			}
			string rightSchemaName = schema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation
				? DBSecurityEngine.GetRecordRightsSchema(schema).Name
				: DBSecurityEngine.GetRecordRightsSchemaName(schemaName);
			result = DBSecurityEngine.GetRecordsByRightCondition(new RecordsByRightOptions {
				EntitySchemaName = schemaName,
				RightEntitySchemaName = rightSchemaName,
				EntitySchemaSourceAlias = schemaAlias,
				PrimaryColumnName = schema.GetDBPrimaryColumnName(),
				Operation = EntitySchemaRecordRightOperation.Read,
				UserId = CurrentUser.Id,
				UseDenyRecordRights = schema.UseDenyRecordRights
			});
			_readRecordRightConditions[key] = result;
			return result;
		}

		/// <summary>
		/// The cache key is the schema name only. The administratedSchemaName given on the first
		/// call decides the condition returned for that schema afterwards.
		/// </summary>
		internal QueryCondition GetEditRecordRightConditions(EntitySchema schema, string administratedSchemaName = null) {
			string schemaName = schema.Name;
			QueryCondition result;
			if (_editRecordRightConditions.TryGetValue(schemaName, out result)) {
				return result;
			}
			if (string.IsNullOrEmpty(administratedSchemaName)) {
				administratedSchemaName = schema.Name;
			}
			result = DBSecurityEngine.GetRecordsByRightCondition(new RecordsByRightOptions {
				EntitySchemaName = schemaName,
				RightEntitySchemaName = DBSecurityEngine.GetRecordRightsSchemaName(administratedSchemaName),
				EntitySchemaSourceAlias = schemaName,
				PrimaryColumnName = schema.GetDBPrimaryColumnName(),
				Operation = EntitySchemaRecordRightOperation.Edit,
				UserId = CurrentUser.Id,
				UseDenyRecordRights = schema.UseDenyRecordRights
			});
			_editRecordRightConditions[schemaName] = result;
			return result;
		}

		internal QueryCondition GetDeleteRecordRightConditions(EntitySchema schema) {
			string schemaName = schema.Name;
			QueryCondition result;
			if (_deleteRecordRightConditions.TryGetValue(schemaName, out result)) {
				return result;
			}
			// For a one-to-one parent association, the parent schema's rights table decides
			// deletion.
			result = DBSecurityEngine.GetRecordsByRightCondition(new RecordsByRightOptions {
				EntitySchemaName = schemaName,
				RightEntitySchemaName = DBSecurityEngine.GetRecordRightsSchemaName(
					schema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation
						? schema.ParentSchema.Name
						: schemaName),
				EntitySchemaSourceAlias = schemaName,
				PrimaryColumnName = schema.GetDBPrimaryColumnName(),
				Operation = EntitySchemaRecordRightOperation.Delete,
				UserId = CurrentUser.Id,
				UseDenyRecordRights = schema.UseDenyRecordRights
			});
			_deleteRecordRightConditions[schemaName] = result;
			return result;
		}

		internal void SetForceUseTimeZone(bool forceUseTimeZone) {
			_forceUseTimeZone = forceUseTimeZone;
		}

		/// <summary>
		/// Drops the cached workspace managers so the next access fetches them again. The data
		/// value type and system value managers come from the app provider and are kept.
		/// </summary>
		internal void RefreshSchemaManagersItems() {
			_clientUnitSchemaManager = null;
			_entitySchemaManager = null;
			_processSchemaManager = null;
			_sourceCodeSchemaManager = null;
			_systemEntitySchemaManager = null;
			_dcmSchemaManager = null;
			_processUserTaskSchemaManager = null;
			_imageListSchemaManager = null;
			_valueListSchemaManager = null;
		}

		#region Methods: Protected

		/// <summary>
		/// Returns query to get the root group administration unit.
		/// </summary>
		/// <param name="userType"> Administration unit type (system / portal / resolves ambiguity). </param>
		/// <returns> Query for getting the root group administration unit. </returns>
		protected internal Select GetRootAdminUnitGroupSelect(UserType userType) {
			// Takes one parentless organisation unit of the given connection type. With several
			// roots, any one may be returned.
			return new Select(this)
				.Top(1).Column("Id")
				.From(SysAdminUnitTableName)
				.Where(SysAdminUnitSysAdminUnitTypeValueColumnName)
					.IsEqual(Column.Parameter(SysAdminUnitType.Organisation))
					.And("ConnectionType").IsEqual(Column.Parameter(userType))
					.And("ParentRoleId").IsNull() as Select;
		}

		protected internal virtual bool CheckIsSettingValueAvailable(IDataReader dataReader) {
			return true;
		}

		protected internal virtual void AddSettingsAdditionalColumns(Select select) {
		}

		protected internal virtual Collection<Guid> GetUserAdminUnitCollection() {
			return DBSecurityEngine.GetUserAdminUnitWithoutUserTypesCollection();
		}

		protected internal void InternalInitializeDBSecurityEngine() {
			var securityEngineType = DBSettings.GeneralSection.SecurityEngineType;
			_dbSecurityEngine = (DBSecurityEngine)Activator.CreateInstance(securityEngineType);
			_dbSecurityEngine.Initialize(this);
		}

		protected internal virtual void InitializeDBSecurityEngine() {
			InternalInitializeDBSecurityEngine();
		}

		/// <summary>
		/// The order matters. The user row is read and the culture is set before any check, because
		/// those need CurrentUser. Inactive users and User-type units without a contact name are
		/// rejected before the security engine and license are touched. The license cache is
		/// cleared so CheckLicense sees fresh data. The session start is logged last, so a failed
		/// login leaves no SysUserSession row.
		/// </summary>
		protected internal virtual void InitializeCurrentUser(string userName, TimeZoneInfo timeZone, string clientIP = null,
				string agent = null, bool logSessionStart = true) {
			ReadCurrentUserInfo(userName, timeZone, clientIP);
			SetCurrentUserCulture();
			SysAdminUnitType adminUnitType = _currentUser.SysAdminUnitTypeValue;
			if (!_currentUser.Active) {
				throw new SecurityException(new LocalizableString("Norlelia.Core",
					"UserConnection.Exception.Failed.LoginForUser"));
			}
			if (adminUnitType == SysAdminUnitType.User && string.IsNullOrWhiteSpace(_currentUser.ContactName)) {
				throw new SecurityException(string.Format(new LocalizableString("Norlelia.Core",
					"UserConnection.Exception.Failed.UserContactNameIsEmpty"), userName));
			}
			DBSecurityEngine.SetCurrentUserInfo(CurrentUser);
			ClearUserLicenseCache();
			CheckLicense();
			if (logSessionStart) {
				LogSessionStart(clientIP, agent);
			}
		}

		/// <summary>
		/// Reads information about the current user.
		/// </summary>
		protected internal virtual void RestoreCurrentUserInfo() {
			Norlelia.Core.Entities.EntitySchema entitySchema =
				SystemEntitySchemaManager.FindInstanceByName("SysUserInfo");
			_currentUser = (SysUserInfo)entitySchema.CreateEntity(this);
			// Reads the time zone already settled by SetUserTimeZone in GetUserInfo. The table
			// must hold at least one row. Serialization and ReadCurrentUserInfo are the only
			// places shown that fill it.
			_currentUser.TimeZoneId = (string)_currentUserDataTable.Rows[0]["TimeZoneId"];
			using (IDataReader reader = _currentUserDataTable.CreateDataReader()) {
				reader.Read();
				_currentUser.Load(reader);
			}
		}

		/// <summary>
		/// Returns whether the specified timezone user.
		/// </summary>
		/// <param name="userTimeZoneId"> Test user's time zone. </param>
		/// <returns> Is the test time zone valid? </returns>
		protected internal virtual bool GetIsTimeZoneValid(string userTimeZoneId) {
			if (string.IsNullOrWhiteSpace(userTimeZoneId)) {
				return false;
			}
			bool isTimezoneValid = TimeZoneInfo.GetSystemTimeZones()
				.Any(timezone => timezone.Id == userTimeZoneId);
			if (!isTimezoneValid) {
				string exceptionMessage = new LocalizableString(
					"Norlelia.Core", "UserConnection.Exception.Failed.InvalidUserTimeZone");
				throw new InvalidUserTimeZoneException(exceptionMessage);
			}
			return isTimezoneValid;
		}

		/// <summary>
		/// Returns the default time zone.
		/// </summary>
		/// <returns> The default time zone. </returns>
		protected internal virtual string GetDefaultTimeZone(TimeZoneInfo timeZone) {
			object val;
			lock (this) {
				val = FindDefSettingsValueWithoutCaching("DefaultTimeZone");
			}
			if (val != null) {
				var id = (Guid)val;
				if (GuidUtilities.IsNotEmpty(id)) {
					return GetTimeZoneCode(id);
				}
			}
			if (timeZone == null) {
				return TimeZoneInfo.Local.Id;
			}
			return timeZone.Id;
		}

		/// <summary>
		/// Tries to get the cacheable <see cref="SysSettingsValue"/> value from cache.
		/// </summary>
		/// <param name="settingsCode"> <see cref="SysSettingsValue"/> code. </param>
		/// <param name="value"> Get the <see cref="SysSettingsValue"/> value from the cache. </param>
		/// <returns> Attempted to get <see cref="SysSettingsValue"/> value from the cache. </returns>
		protected internal virtual bool TryGetSettingsValueFromCache(String settingsCode, out object value) {
			var values = CurrentAllCacheableSysSettingsValues;
			lock (_settingsValueSelectLocker) {
				if (values == null) {
					values = GetAllCacheableSettingsValuesFromDB();
					CurrentAllCacheableSysSettingsValues = values;
				}
			}
			if ((IsSettingsAvailable(settingsCode)) && values.ContainsKey(settingsCode)) {
				return TryGetSettingsValueForAdminUnit(values[settingsCode], out value);
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Tries to get the <see cref="SysSettingsValue"/> value from cache or database.
		/// </summary>
		/// <param name="settingsCode"> <see cref="SysSettingsValue"/> code. </param>
		/// <param name="value"> Get the <see cref="SysSettingsValue"/> value from the cache or database. </param>
		/// <returns> Attempted to get the <see cref="SysSettingsValue"/> value from cache or database. </returns>
		protected internal virtual bool TryGetSettingsValue(String settingsCode, out object value) {
			bool valueExists = TryGetSettingsValueFromCache(settingsCode, out value);
			if (!valueExists) {
				value = GetSettingsValueByCodeFromDB(settingsCode, out valueExists);
			}
			return valueExists;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Clears the current cache of cacheable <see cref="SysSettings"/> values.
		/// </summary>
		public void ResetSettingsCache() {
			CurrentAllCacheableSysSettingsValues = null;
		}

		/// <summary>
		/// Removes a cacheable <see cref="SysSettings"/> value from the current cache.
		/// </summary>
		/// <param name="settingsCode"> Code of the <see cref="SysSettings"/> value to be removed. </param>
		public void ResetSettingsCache(string settingsCode) {
			var cacheableSettingsValues = CurrentAllCacheableSysSettingsValues;
			if (cacheableSettingsValues != null) {
				if (cacheableSettingsValues.Remove(settingsCode)) {
					CurrentAllCacheableSysSettingsValues = cacheableSettingsValues;
				}
			}
		}

		/// <summary>
		/// Sets the current language of execution thread in accordance with user settings.
		/// </summary>
		public virtual void SetCurrentUserCulture() {
			// The user's culture is cloned before any change so the shared culture object is not
			// altered. Only the short date pattern is compared; the other format fields are copied
			// only when it differs.
			CultureInfo currentCulture = CurrentUser.Culture;
			if (DateTimeFormat != null) {
				DateTimeFormatInfo sysLanguageDateTimeFormat = DateTimeFormat.DateTimeFormat;
				if (currentCulture.DateTimeFormat.ShortDatePattern != sysLanguageDateTimeFormat.ShortDatePattern) {
					currentCulture = (CultureInfo)CurrentUser.Culture.Clone();
					var userDateTimeFormat = currentCulture.DateTimeFormat;

					userDateTimeFormat.ShortDatePattern = sysLanguageDateTimeFormat.ShortDatePattern;
					userDateTimeFormat.AMDesignator = sysLanguageDateTimeFormat.AMDesignator;
					userDateTimeFormat.DateSeparator = sysLanguageDateTimeFormat.DateSeparator;
					userDateTimeFormat.FullDateTimePattern = sysLanguageDateTimeFormat.FullDateTimePattern;
					userDateTimeFormat.LongDatePattern = sysLanguageDateTimeFormat.LongDatePattern;
					userDateTimeFormat.LongTimePattern = sysLanguageDateTimeFormat.LongTimePattern;
					userDateTimeFormat.MonthDayPattern = sysLanguageDateTimeFormat.MonthDayPattern;
					userDateTimeFormat.PMDesignator = sysLanguageDateTimeFormat.PMDesignator;
					userDateTimeFormat.ShortDatePattern = sysLanguageDateTimeFormat.ShortDatePattern;
					userDateTimeFormat.ShortTimePattern = sysLanguageDateTimeFormat.ShortTimePattern;
					userDateTimeFormat.TimeSeparator = sysLanguageDateTimeFormat.TimeSeparator;
					userDateTimeFormat.YearMonthPattern = sysLanguageDateTimeFormat.YearMonthPattern;
				}
			}
			GeneralResourceStorage.SetCurentCulture(currentCulture, true);
		}

		/// <summary>
		/// Initializes userconnection with <see cref="AppConfigurationSectionGroup" /> of application.
		/// </summary>
		public void Initialize() {
			Initialize(AppConnection.AppSettings);
		}

		/// <summary>
		/// Initialize connection with section <see cref="ManagerProviderSection" /> and <see cref="DBConfigurationSection" />
		/// of configuration.
		/// </summary>
		/// <param name="appSettings"> Application configuration settings. </param>
		public void Initialize(AppConfigurationSectionGroup appSettings) {
			// The user manager provider is set up even without DB settings. When
			// DBConfigurationSectionGroup is absent, no security engine, executor type, engine or
			// converter is created. EnsureDBConnection then fails for lack of DBExecutorType.
			UserManagerProvider.Initialize(appSettings.ManagerProviderConfigurationSection, ManagerScope.user);
			DBSettings = (DBConfigurationSectionGroup)appSettings.DBConfigurationSectionGroup;
			if (DBSettings != null) {
				// The executor type is set before the engine and the type converter are
				// initialized, so executors can be created from here on.
				InitializeDBSecurityEngine();
				InitializeDBExecutor(appSettings);
				InitializeDBEngine();
				InitializeDBTypeConverter();
			}
		}

		/// <summary>
		/// Returns the identifier root group of administration unit for the specified configuration system.
		/// </summary>
		/// <param name="userType"> Administration unit type (system / portal / resolves ambiguity). </param>
		/// <returns> ID root group of the administration department. </returns>
		public Guid GetRootAdminUnitGroupId(UserType userType) {
			Select select = GetRootAdminUnitGroupSelect(userType);
			Guid rootGroupId = Guid.Empty;
			select.ExecuteReader(dr => {
				rootGroupId = dr.GetColumnValue<Guid>("Id");
			});
			return rootGroupId;
		}

		/// <summary>
		/// Performs the search for the default settings without using cache.
		/// </summary>
		/// <param name="settingsCode"> The code of required settings. </param>
		public virtual Object GetDefSettingsValueWithoutCaching(string settingsCode) {
			lock (this) {
				var val = FindDefSettingsValueWithoutCaching(settingsCode);
				if (val != null) {
					return val;
				}
				throw new Norlelia.Common.ItemNotFoundException(new LocalizableString(
					"Norlelia.Core", "UserConnection.Exception.SettingsByCodeNotFound"), settingsCode);
			}
		}

		/// <summary>
		/// Only checks the credentials against the DB and creates an empty SysUserInfo entity. No
		/// user row is loaded.
		/// </summary>
		public void LoginToDB(string userName, string userPassword) {
			DBExecutor.PingDB(this, userName, userPassword);
			Norlelia.Core.Entities.EntitySchema entitySchema =
				SystemEntitySchemaManager.FindInstanceByName("SysUserInfo");
			_currentUser = (SysUserInfo)entitySchema.CreateEntity(this);
		}

		/// <summary>
		/// Needs the user table already present, for example after deserialization.
		/// </summary>
		public void AuthenticatedInitialize() {
			RestoreCurrentUserInfo();
			DBSecurityEngine.SetCurrentUserInfo(CurrentUser);
		}

		public void Login(string userName, TimeZoneInfo timeZone = null, bool logSessionStart = true) {
			InitializeCurrentUser(userName, timeZone, null, null, logSessionStart);
		}

		public void Login(string userName, TimeZoneInfo timeZone, string clientIP, string agent) {
			InitializeCurrentUser(userName, timeZone, clientIP, agent, true);
		}

		public void Login(string userName, string userPassword, string solutionName, TimeZoneInfo timeZone,
				bool logSessionStart = true) {
			// The name is passed by ref and may come back changed before it is used to load the
			// user.
			var validateResult = SysAdminUnit.ValidateAdminUnitNamePassword(this, ref userName, userPassword);
			if (validateResult != ValidateResultType.Ok) {
				throw new SecurityException(new LocalizableString(
					"Norlelia.Core", "UserConnection.Exception.Failed.LoginForUser"));
			}
			InitializeCurrentUser(userName, timeZone, null, null, logSessionStart);
		}

		/// <summary>
		/// Does nothing unless this connection's own session logged its start. The end is recorded
		/// as TimeOut.
		/// </summary>
		public void TerminateUserSession(string sessionId, Guid userId) {
			if (!IsSessionStartLogged) {
				return;
			}
			LogSessionEnd(sessionId, SessionEndMethod.TimeOut);
			if (IsSessionStateModeInProc) {
				TerminateSessionInProc(sessionId);
			}
			OperationLogger.Instance.LogUserSessionEnd(this);
		}

		public void TerminateUserSession(string sessionId) {
			TerminateUserSession(sessionId, _currentUser.Id);
		}

		/// <summary>
		/// In-process sessions are removed first, while their open rows can still be found by their
		/// empty end date. After that, all of the user's session rows get an end date and LoggedIn
		/// is recomputed.
		/// </summary>
		public void TerminateUserSessions(Guid userId) {
			if (!IsSessionStartLogged) {
				return;
			}
			if (IsSessionStateModeInProc) {
				var sessionSelect = new Select(this)
					.Column("SessionId").From("SysUserSession")
					.Where("SysUserId").IsEqual(new QueryParameter(userId))
					.And("SessionEndDate").IsNull() as Select;
				sessionSelect.ExecuteReader(dataReader =>
					TerminateSessionInProc(dataReader.GetColumnValue<string>("SessionId")));
			}
			Update update = new Update(this, "SysUserSession")
				.Set("SessionEndDate", new QueryParameter(DateTime.UtcNow))
				.Set("SessionEndMethod", new QueryParameter((int)SessionEndMethod.TimeOut))
				.Where("SysUserId").IsEqual(new QueryParameter(userId)) as Update;
			lock (_userSessionLocker) {
				update.Execute();
			}
			CheckUserLoggedOut(userId);
			OperationLogger.Instance.LogUserSessionEnd(this);
		}

		/// <summary>
		/// Connects to the database and returns the initialized object of database work.
		/// </summary>
		/// <returns> The initialized object of database work. </returns>
		public virtual DBExecutor EnsureDBConnection() {
			return EnsureDBConnection(QueryKind.Default);
		}

		/// <summary>
		/// Returns the executor that the queries of the connection run on, connected; a transaction started on it
		/// takes in the queries run meanwhile.
		/// </summary>
		public DBExecutor CreateDbExecutor() {
			// Returns the same shared executor as EnsureDBConnection, not a new one.
			return EnsureDBConnection();
		}

		private readonly Dictionary<QueryKind, DBExecutor> _dbExecutors = new Dictionary<QueryKind, DBExecutor>();
		/// <summary>
		/// Connects to the database and returns the initialized object of database work by
		/// specified query kind.
		/// </summary>
		/// <param name="queryKind">Query kind value.</param>
		/// <returns> The initialized object of database work. </returns>
		public virtual DBExecutor EnsureDBConnection(QueryKind queryKind) {
			// Without query kinds, all kinds share the single Default executor.
			if (!GlobalAppSettings.UseQueryKinds) {
				queryKind = QueryKind.Default;
			}
			DBExecutor dbExecutor;
			// Double-checked: the lock is taken only when no executor exists yet for the kind, and
			// the second lookup keeps two threads from creating two executors for one kind. The
			// executor is created once and reused; EnsureDBConnection runs on every call so a
			// closed connection is reopened.
			if (!_dbExecutors.TryGetValue(queryKind, out dbExecutor)) {
				lock (_lock) {
					if (!_dbExecutors.TryGetValue(queryKind, out dbExecutor)) {
						dbExecutor = (DBExecutor) Activator.CreateInstance(DBExecutorType, this, queryKind);
						_dbExecutors[queryKind] = dbExecutor;
					}
				}
			}
			dbExecutor.EnsureDBConnection();
			return dbExecutor;
		}

		/// <summary>
		/// Returns manager patterns for the specified name.
		/// </summary>
		/// <param name="schemaManagerName"> Name of the manager template. </param>
		/// <returns> Manager patterns. </returns>
		/// <exception cref="Norlelia.Common.ItemNotFoundException">Manager template with the specified name is not found.</exception>
		/// <exception cref="Norlelia.Common.ArgumentNullOrEmptyException">The template name is empty.</exception>
		/// <exception cref="Norlelia.Common.InvalidObjectStateException">Missing object of workspace.</exception>
		public virtual ISchemaManager GetSchemaManager(string schemaManagerName) {
			if (string.IsNullOrEmpty(schemaManagerName)) {
				throw new Norlelia.Common.ArgumentNullOrEmptyException("schemaManagerName");
			}
			if (Workspace == null) {
				throw new Norlelia.Common.InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core"
					, "UserConnection.Exception.WorkspaceIsNull"), _currentUser.Name));
			}
			return Workspace.SchemaManagerProvider.GetManager(schemaManagerName);
		}

		/// <summary>
		/// Throttled per session: within one minute of the last recorded check, this returns true
		/// without touching the DB. On the first call the check time is seeded to now, so no query
		/// runs until a minute has passed.
		/// </summary>
		public bool CheckIsCurrentUserLoggedIn(AuthData authData) {
			DateTime now = DateTime.UtcNow;
			var maxDiffForLastUserValidation = new TimeSpan(0, 1, 0);
			if (now - LastIsCurrentUserLoggedInCheckingTime < maxDiffForLastUserValidation) {
				return true;
			}
			// The time is stored before the query, so a failed or negative check still waits
			// another minute before the next query.
			LastIsCurrentUserLoggedInCheckingTime = now;
			Select select = new Select(this)
				.Column("LoggedIn").Column("Id").Column("Name").Column("UserPassword").Column("Active")
				.Column("ForceChangePassword").Column("PasswordExpireDate")
				.From(SysAdminUnitTableName)
				.Where("Id").IsEqual(Column.Parameter(_currentUser.Id))
				.And("LoggedIn").IsEqual(Column.Parameter(true))
				.And().Exists(new Select(this).Column("Id").From("SysUserSession")
					.Where("SysUserSession", "SysUserId").IsEqual(SysAdminUnitTableName, "Id")
					.And("SysUserSession", "SessionEndDate").IsNull()) as Select;
			using (DBExecutor dbExecutor = EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					// A row exists only while the user is flagged LoggedIn and has at least one
					// SysUserSession row with no end date.
					if (reader.Read()) {
						// The flag passed to GetUserStateHash is true only when MaxPasswordAge is
						// a positive number of days. With a missing setting or 0 it is false.
						int passwordValidDays = GetSettingsValue("MaxPasswordAge", 0);
						bool isPasswordValid = (passwordValidDays > 0);
						string hash = reader.GetUserStateHash(isPasswordValid);
						// A null authData fails the check. An empty stored hash, a matching hash,
						// or an SSP user passes it.
						return authData != null
							&& (string.IsNullOrEmpty(authData.UserStateHash) || hash == authData.UserStateHash
								|| authData.UserType == UserType.SSP);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Clearing the session data root also clears IsSessionStartLogged. The LogSessionEnd
		/// inside Dispose therefore finds nothing to close after Close.
		/// </summary>
		public void Close(SessionEndMethod sessionEndMethod, bool logSessionEnd = true) {
			if (logSessionEnd) {
				LogSessionEnd(sessionEndMethod);
			}
			var sessionCache = CacheStoreUtilities.GetRootStore(SessionCache) as ISessionStore;
			if (sessionCache != null) {
				sessionCache.Clear();
			}
			var sessionStore = CacheStoreUtilities.GetRootStore(SessionData) as ISessionStore;
			if (sessionStore != null) {
				sessionStore.Clear();
			}
			if (logSessionEnd && CurrentUser != null) {
				OperationLogger.Instance.LogUserSessionEnd(this);
			}
			Dispose();
		}

		/// <summary>
		/// Reloads with the stored name, time zone and client IP. It throws when no user has been
		/// loaded.
		/// </summary>
		public void RefreshCurrentUserInfo() {
			if (CurrentUser == null) {
				throw new NullOrEmptyException(
					new LocalizableString("Norlelia.Core", "UserConnection.Exception.CurrentUserIsNull"));
			}
			ReadCurrentUserInfo(CurrentUser.Name, CurrentUser.TimeZone, CurrentUser.ClientIP);
		}

		/// <summary>
		/// Records a TimeOut end before releasing executors. It has no effect if the session start
		/// was never logged or the session data was already cleared.
		/// </summary>
		public void Dispose() {
			LogSessionEnd(SessionEndMethod.TimeOut);
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Methods: ISerializable members

		/// <summary>
		/// The keys here must match the ones read in the serialization constructor.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("IsSessionStateModeInProcInitialized", _isIsSessionStateModeInProcInitialized);
			info.AddValue("IsSessionStateModeInProc", _isSessionStateModeInProc);
			info.AddValue("SessionId", _sessionId);
			info.AddValue("CurrentUser", _currentUserDataTable);
		}

		#endregion
	}

	#endregion
}
