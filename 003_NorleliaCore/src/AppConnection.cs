namespace Norlelia.Core
{
	#region Usings

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.Linq;
	using System.Text;
	using global::Common.Logging;
	using Store;
	using Configuration;
	using DB;
	using Factories;
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;
	using Norlelia.IO;

	#endregion

	/// <summary>
	/// Provides base application methods for work with application and its DataBase.
	/// </summary>
	public class AppConnection : IDisposable, IAppInfo
	{
		#region Constants

		private const string WorkspaceFeaturesFullTypeName = "Norlelia.Configuration.WorkspaceFeatures";

		/// <summary>
		/// Name of default repository uri connection string
		/// </summary>
		private const string DefRepositoryUriConnectionStringName = "defRepositoryUri";

		/// <summary>
		/// Name of default working copy path connection string
		/// </summary>
		private const string DefWorkingCopyPathConnectionStringName = "defWorkingCopyPath";

		/// <summary>
		/// Name of default packages working copy path connection string
		/// </summary>
		private const string DefPackagesWorkingCopyPathConnectionStringName = "defPackagesWorkingCopyPath";

		/// <summary>
		/// Name of auto build option switcher setting.
		/// </summary>
		private const string AutoUpdateOnCommitSettingName = "AutoUpdateOnCommit";

		/// <summary>
		/// Name of auto update database structure switcher setting.
		/// </summary>
		private const string AutoUpdateDBStructureSettingName = "AutoUpdateDBStructure";

		/// <summary>
		/// Name of automatically install sql scripts switcher setting.
		/// </summary>
		private const string AutoInstallSqlScriptSettingName = "AutoInstallSqlScript";

		/// <summary>
		/// Name of automatically install data from packages switcher setting.
		/// </summary>
		private const string AutoInstallPackageDataSettingName = "AutoInstallPackageData";

		/// <summary>
		/// Name of automatically rebuild generated cs files in ssp runtime mode.
		/// </summary>
		private const string AutoRegenerateSchemaSourcesSettingName = "AutoRegenerateSchemaSources";

		/// <summary>
		/// Uses SVN as source control, false by default.
		/// </summary>
		private const string UseSvnSettingName = "UseSvn";

		/// <summary>
		/// Use schema checksum, false by default.
		/// </summary>
		private const string UseSchemaChecksumName = "UseSchemaChecksum";

		/// <summary>
		/// Use dependencies source even if compiled binaries are exists, false by default.
		/// </summary>
		private const string UseIncludeDependenciesSourceSettingName = "UseIncludeDependenciesSource";

		/// <summary>
		/// Name of allowed locations setting.
		/// </summary>
		private const string AllowedLocationsSettingName = "AllowedLocations";

		/// <summary>
		/// Name of user management credentials SAU name setting.
		/// </summary>
		private const string UserManagementSauNameSettingName = "UserManagementSauName";

		/// <summary>
		/// Name of user management credentials SAU password setting.
		/// </summary>
		private const string UserManagementSauPasswordSettingName = "UserManagementSauPassword";

		/// <summary>
		/// Name of ssp user registration license package name.
		/// </summary>
		private const string SspUserRegistrationLicPackageName = "SspUserRegistrationLicPackage";

		/// <summary>
		/// Compile package sequence by using dependencies from package configuration instead of configuration file.
		/// </summary>
		private const string CompileByManagerDependenciesSettingName = "CompileByManagerDependencies";

		/// <summary>
		/// Use source control for authentication, false by default.
		/// </summary>
		private const string UseSourceControlAuthenticationSettingName = "UseSourceControlAuthentication";

		private const string ConsumerInfoServiceUriName = "consumerInfoServiceUri";

		private const string ConsumerInfoServiceAccessInfoPageUriName = "consumerInfoServiceAccessInfoPageUri";

		private const string UsePathThroughAuthenticationSettingName = "UsePathThroughAuthentication";

		private const string MlsConnectionStringName = "mlsDb";

		private const string SourceControlAuthPathConnectionStringName = "SourceControlAuthPath";

		/// <summary>
		/// Use user dn for authentication to LDAP server.
		/// </summary>
		private const string UseLoginUserLDAPEntryDNSettingName = "UseLoginUserLDAPEntryDN";

		/// <summary>
		/// Logstash configuration files folder path.
		/// </summary>
		private const string LogstashConfigFolderPathName = "logstashConfigFolderPath";

		private const string ElasticSearchCredentialsName = "elasticsearchCredentials";

		#endregion

		#region Fields

		/// <summary>
		/// Logger instance.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(typeof(AppConnection));

		private readonly ObservableCollection<string> _workspaceFeatures =
			new ObservableCollection<string>();

		private readonly Dictionary<string, Entities.EntitySchema>
			_recordRightsEntitySchemas = new Dictionary<string, Entities.EntitySchema>();

		private readonly Dictionary<string, Entities.EntitySchema>
			_processElementsEntitySchemas = new Dictionary<string, Entities.EntitySchema>();


		/// <summary>
		/// Flag that characterizes coreBindings state: true if initialized.
		/// </summary>
		private static bool _coreBindingsInitialized;

		/// <summary>
		/// Flag that characterizes dispose state: true if disposed.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Connection strings held in configuration file.
		/// </summary>
		private ConnectionStringSettingsCollection _connectionStrings;

		/// <summary>
		/// Use Utc time in partitioned entities: true if database time setting has Utc type, otherwise - false.
		/// </summary>
		private bool _useUtcForDate;

		/// <summary>
		/// Hashtable collection. Store entities as key and zero separator delimurater columns as value.
		/// </summary>
		private Hashtable _entitiesWithDateColumn;

		/// <summary>
		/// Limits the names of schemas for modification throug DataService.
		/// </summary>
		private IEnumerable<string> _restrictedModifySchemaAccessNames;

		/// <summary>
		/// Limits the names of schemas for selection throug DataService.
		/// </summary>
		private IEnumerable<string> _restrictedSelectSchemaAccessNames;

		/// <summary>
		/// Wrapper for access to the operating system directory structure.
		/// </summary>
		private IDirectory _directoryWrapper;

		/// <summary>
		/// The factory to create design-mode objects.
		/// </summary>
		private IDesignModeFactory _designModeFactory;

		/// <summary>
		/// Application configuration section group.
		/// </summary>
		private AppConfigurationSectionGroup _appSettings;

		/// <summary>
		/// Collection of operations that execute after SysSetting values change.
		/// </summary>
		private IEnumerable<SysSettingRule> _sysSettingRules;

		/// <summary>
		/// Manager proxy instance.
		/// </summary>
		private ManagerProvider _appManagerProvider;

		/// <summary>
		/// System user connection.
		/// </summary>
		private UserConnection _systemUserConnection;

		/// <summary>
		/// Settings of design mode, when application reads files instead of database.
		/// </summary>
		private FileDesignModeSection _fileDesignModeSettings;

		/// <summary>
		/// Flag that indicates that design mode class resolver was initialized.
		/// </summary>
		private bool _isDesignModeClassResolverInitialized;

		/// <summary>
		/// Compiled classes resolver in design mode.
		/// </summary>
		private DesignModeClassResolver _designModeClassResolver;

		/// <summary>
		/// Flag that workspace features client script was initialized.
		/// </summary>	
		private bool _isWorkspaceFeaturesClientScriptInitialized;

		/// <summary>
		/// Workspace features client script.
		/// </summary>
		private string _workspaceFeaturesClientScript;

		/// <summary>
		/// Overrides the client part of schema from the designer content.
		/// </summary>
		private bool _useClientUnitFileContent;

		/// <summary>
		/// Content type editor path.
		/// </summary>
		/// <remarks>Depreciated.</remarks>
		private string _clientUnitFileContentPath;

		/// <summary>
		/// Limits IP-address by CIDR-format.
		/// </summary>
		private bool _useIPRestriction;

		/// <summary>
		/// Allowed applications locations.
		/// </summary>
		private string[] _allowedLocations = new string[] { };

		/// <summary>
		/// Automatically build assemblies after Xsc schemas compilation.
		/// </summary>
		private bool _autoUpdateOnCommit;

		/// <summary>
		/// Automatically apply database structure changes.
		/// </summary>
		private bool _autoUpdateDBStructure;

		/// <summary>
		/// Automatically apply sql scripts from custom package assemblies.
		/// </summary>
		private bool _autoInstallSqlScript;

		/// <summary>
		/// Automatically apply data from packages.
		/// </summary>
		private bool _autoInstallPackageData;

		/// <summary>
		/// Automatically regenerate schema sources - true by default.
		/// </summary>
		private bool _autoRegenerateSchemaSources;

		/// <summary>
		/// Runtime source control is used, used by SSP.
		/// </summary>
		private bool _useSvn = true;

		/// <summary>
		/// Use schema checksum, false by default.
		/// </summary>
		private bool _useSchemaChecksum;

		/// <summary>
		/// Flag defines windows authentication chooser behaviour.
		/// If True it automatically chooses most applicable windows user,
		/// if False it always determines provided windows user regardless of its applicability
		/// </summary>
		private bool _useSlo;

		/// <summary>
		/// Use dependencies source even if compiled binaries are exists, false by default.
		/// </summary>
		private bool _useIncludeDependenciesSource;

		/// <summary>
		/// Use source control for authentication, false by default.
		/// </summary>
		private bool _useSourceControlAuthentication;

		/// <summary>
		/// Application's user management credentials.
		/// </summary>
		private string[] _userManagementCredentials;

		/// <summary>
		/// Compile package sequence by using dependencies from package configuration instead of configuration file.
		/// </summary>
		private bool _compileByManagerDependencies;

		/// <summary>
		/// Extend client unit.
		/// </summary>
		private bool _useExtendClientUnit;

		/// <summary>
		/// Show parent client unit schema elements.
		/// </summary>
		private bool _showClientUnitSchemaParentElements;

		/// <summary>
		/// Use for mobile only.
		/// </summary>
		private bool _useForMobileOnly;

		/// <summary>
		/// Use FlowEngine.
		/// </summary>
		private bool _useFlowEngine;

		/// <summary>
		/// Use processes.
		/// </summary>
		private bool _useProcessExecutor;

		/// <summary>
		/// Use compiled process params serializer.
		/// </summary>
		private bool _useCompiledProcessParamsSerialization;
		
		/// <summary>
		/// Sdk help url.
		/// </summary>
		private string _sdkHelpUrl;

		/// <summary>
		/// Use cached class instances in ClientUnitSchemaManager.
		/// </summary>
		private bool _useClientUnitInstanceCache;

		/// <summary>
		/// Service where located info about payment to support.
		/// </summary>
		private string _consumerInfoServiceAccessInfoPageUri;

		/// <summary>
		/// Service where applications can ask information about their.
		/// </summary>
		private string _consumerInfoServiceUri;

		/// <summary>
		/// Logstash configuration files folder path.
		/// </summary>
		private string _logstashConfigFolderPath;

		/// <summary>
		/// ElasticSearch credentials used for  requests.
		/// </summary>
		private string _elasticSearchCredentials;

		/// <summary>
		/// Authentication by specific override data.
		/// </summary>
		private bool _usePathThroughAuthentication;

		/// <summary>
		/// Partner identity provider.
		/// </summary>
		private string _partnerIdP;

		/// <summary>
		/// Gets or sets field name in SAML response with user name.
		/// </summary>
		private string _samlNameFieldName;

		/// <summary>
		/// Gets or sets field name in SAML response with user roles.
		/// </summary>
		private string _samlRoleFieldName;

		/// <summary>
		/// Gets or sets default user type.
		/// </summary>
		private string _defUserType;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="AppConnection"/> class.
		/// </summary>
		public AppConnection()
		{
			_systemUserConnection = new SystemUserConnection(this);
			// The WorkspaceFeatures singleton holds only one AppConnection, so the instance
			// constructed most recently replaces any earlier one.
			WorkspaceFeatures.Instance.AppConnection = this;
			_workspaceFeatures.CollectionChanged += OnWorkspaceFeaturesCollectionChanged;
			// The configuration version check is on by default. Internal callers can switch it off
			// before calling Initialize.
			IsCheckConfigurationVersion = true;
		}

		#endregion

		#region Destructor: Public

		/// <summary>
		/// Destructor <see cref="AppConnection"/>
		/// </summary>
		~AppConnection()
		{
			Dispose(false);
			_workspaceFeatures.CollectionChanged -= OnWorkspaceFeaturesCollectionChanged;
		}

		#endregion

		#region Properties: Private

		private ConnectionStringSettingsCollection ConnectionStrings {
			get {
				// The collection is read lazily from AppSettings, so it is only usable after
				// Initialize has set the configuration group.
				return _connectionStrings ?? (_connectionStrings = AppSettings.RootConfiguration.ConnectionStrings
					.ConnectionStrings);
			}
		}

		internal bool UseUtcForDate {
			get {
				return _useUtcForDate;
			}
			set {
				_useUtcForDate = value;
			}
		}

		internal Hashtable EntitiesWithDateColumn {
			get {
				return _entitiesWithDateColumn;
			}
			set {
				_entitiesWithDateColumn = value;
			}
		}

		internal Dictionary<string, Entities.EntitySchema> RecordRightsEntitySchemas {
			get {
				return _recordRightsEntitySchemas;
			}
		}

		internal Dictionary<string, Entities.EntitySchema> ProcessElementsEntitySchemas {
			get {
				return _processElementsEntitySchemas;
			}
		}

		internal bool IsCheckConfigurationVersion { get; set; }

		internal bool WithoutConnectionToDB { get; set; }

		internal IEnumerable<string> RestrictedModifySchemaAccessNames {
			get {
				return _restrictedModifySchemaAccessNames ?? (_restrictedModifySchemaAccessNames = new List<string>());
			}
			set {
				_restrictedModifySchemaAccessNames = value;
			}
		}

		internal IEnumerable<string> RestrictedSelectSchemaAccessNames {
			get {
				return _restrictedSelectSchemaAccessNames ?? (_restrictedSelectSchemaAccessNames = new List<string>());
			}
			set {
				_restrictedSelectSchemaAccessNames = value;
			}
		}

		internal IDirectory DirectoryWrapper {
			get {
				return _directoryWrapper ?? (_directoryWrapper = Common.IO.IOFactory.Instance.GetDirectoryWrapper());
			}
		}

		internal IDesignModeFactory DesignModeFactory {
			get {
				return _designModeFactory ?? (_designModeFactory = new DesignModeFactory(this, DirectoryWrapper));
			}
			set {
				_designModeFactory = value;
			}
		}

		internal bool IsDemoMode {
			get {
				if (LicManager == null) {
					return false;
				}
				return LicManager.IsDemoMode;
			}
		}

		internal bool? AddAdditionalInfoInSqlQuery { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets license manager for working with datalimits.
		/// </summary>
		public LicManager LicManager { get; internal set; }

		/// <summary>
		/// Gets application configuration section group.
		/// </summary>
		public AppConfigurationSectionGroup AppSettings {
			get {
				return _appSettings;
			}
		}

		/// <summary>
		/// Gets collection of operations that execute after SysSetting values change.
		/// </summary>
		public IEnumerable<SysSettingRule> SysSettingRules {
			get {
				return _sysSettingRules ?? (_sysSettingRules = new List<SysSettingRule>());
			}
			internal set {
				_sysSettingRules = value;
			}
		}

		/// <summary>
		/// Gets or sets application workspace.
		/// </summary>
		public Norlelia.Core.Configuration.SysWorkspace Workspace { get; set; }

		/// <summary>
		/// Gets application manager proxy instance.
		/// </summary>
		public ManagerProvider AppManagerProvider {
			get {
				return _appManagerProvider ?? (_appManagerProvider = new ManagerProvider(this));
			}
			protected internal set {
				// Is used when overriding.
				_appManagerProvider = value;
			}
		}

		/// <summary>
		/// Returns the system user connection.
		/// </summary>
		/// <value>The system user connection.</value>
		public virtual UserConnection SystemUserConnection {
			get {
				return _systemUserConnection;
			}
		}

		/// <summary>
		/// Gets settings of design mode, when application reads files instead of database.
		/// </summary>
		public FileDesignModeSection FileDesignModeSettings {
			get {
				return _fileDesignModeSettings;
			}
			internal set {
				_fileDesignModeSettings = value;
			}
		}

		/// <summary>
		/// Gets compiled classes resolver in design mode.
		/// </summary>
		public DesignModeClassResolver DesignModeClassResolver {
			get {
				// A separate flag is used, so the resolver is created once even if the constructor
				// left it null.
				if (_isDesignModeClassResolverInitialized) {
					return _designModeClassResolver;
				}
				_designModeClassResolver = new DesignModeClassResolver(this);
				_isDesignModeClassResolverInitialized = true;
				return _designModeClassResolver;
			}
		}

		/// <summary>
		/// Returns client script of workspace features.
		/// </summary>
		public string WorkspaceFeaturesClientScript {
			get {
				if (!_isWorkspaceFeaturesClientScriptInitialized) {
					_workspaceFeaturesClientScript = GetWorkspaceFeaturesClientScript(_workspaceFeatures);
					_isWorkspaceFeaturesClientScriptInitialized = true;
				}
				return _workspaceFeaturesClientScript;
			}
		}

		/// <summary>
		/// Gets a value indicating whether overrides the client part of schema from the designer content.
		/// </summary>
		[System.Obsolete("7.10.0 | Property is not in use and will be removed in upcoming releases")]
		public bool UseClientUnitFileContent {
			get {
				return _useClientUnitFileContent;
			}
			internal set {
				_useClientUnitFileContent = value;
			}
		}

		/// <summary>
		/// Gets content type editor path.
		/// </summary>
		[System.Obsolete("7.11.0 | Property is not in use and will be removed in upcoming releases")]
		public string ClientUnitFileContentPath {
			get {
				return _clientUnitFileContentPath;
			}
			internal set {
				_clientUnitFileContentPath = value;
			}
		}

		/// <summary>
		/// Gets allowed applications locations.
		/// </summary>
		public string[] AllowedLocations {
			get {
				return _allowedLocations;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to limit the IP-address by CIDR-format.
		/// </summary>
		public bool UseIPRestriction {
			get {
				return _useIPRestriction;
			}
			set {
				_useIPRestriction = value;
			}
		}

		/// <summary>
		/// Gets a value indicating automatically build assemblies after Xsc schemas compilation.
		/// </summary>
		[System.Obsolete("7.11.0 | Property is not in use and will be removed in upcoming releases")]
		public bool AutoUpdateOnCommit {
			get {
				return _autoUpdateOnCommit;
			}
		}

		/// <summary>
		/// Gets a value indicating automatically apply database structure changes.
		/// </summary>
		public bool AutoUpdateDBStructure {
			get {
				return _autoUpdateDBStructure;
			}
		}

		/// <summary>
		/// Gets a value indicating automatically apply sql scripts from custom package assemblies.
		/// </summary>
		public bool AutoInstallSqlScript {
			get {
				return _autoInstallSqlScript;
			}
		}

		/// <summary>
		/// Gets a value indicating automatically apply from packages.
		/// </summary>
		public bool AutoInstallPackageData {
			get {
				return _autoInstallPackageData;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to automatically rebuild generated cs files in ssp runtime mode.
		/// </summary>
		public bool AutoRegenerateSchemaSources {
			get {
				return _autoRegenerateSchemaSources;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to runtime source control is used, used by SSP.
		/// </summary>
		[System.Obsolete("7.10.1 | Property is not in use and will be removed in upcoming releases")]
		public bool UseSvn {
			get {
				return _useSvn;
			}
			internal set {
				_useSvn = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use schema checksum.
		/// </summary>
		public bool UseSchemaChecksum {
			get {
				return _useSchemaChecksum;
			}
			internal set {
				_useSchemaChecksum = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether flag defines windows authentication chooser behaviour.
		/// If True it automatically chooses most applicable windows user,
		/// if False it always determines provided windows user regardless of its applicability.
		/// </summary>
		public bool UseSlo {
			get {
				return _useSlo;
			}
			internal set {
				_useSlo = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use dependencies source even if compiled 
		/// binaries are exists.
		/// </summary>
		public bool UseIncludeDependenciesSource {
			get {
				return _useIncludeDependenciesSource;
			}
			internal set {
				_useIncludeDependenciesSource = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use source control for authentication.
		/// </summary>
		public bool UseSourceControlAuthentication {
			get {
				return _useSourceControlAuthentication;
			}
			internal set {
				_useSourceControlAuthentication = value;
			}
		}

		/// <summary>
		/// Gets application's user management credentials.
		/// </summary>
		public string[] UserManagementCredentials {
			get {
				return _userManagementCredentials;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to compile package sequence by using dependencies from package 
		/// configuration instead of configuration file.
		/// </summary>
		public bool CompileByManagerDependencies {
			get {
				return _compileByManagerDependencies;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to extend client unit.
		/// </summary>
		public bool UseExtendClientUnit {
			get {
				return _useExtendClientUnit;
			}
			set {
				_useExtendClientUnit = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show parent client unit schema elements.
		/// </summary>
		public bool ShowClientUnitSchemaParentElements {
			get {
				return _showClientUnitSchemaParentElements;
			}
			set {
				_showClientUnitSchemaParentElements = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to use for mobile only.
		/// </summary>
		public bool UseForMobileOnly {
			get {
				return _useForMobileOnly;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to use FlowEngine.
		/// </summary>
		public bool UseFlowEngine {
			get {
				return _useFlowEngine;
			}
			internal set {
				_useFlowEngine = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use processes.
		/// </summary>
		public bool UseProcessExecutor {
			get {
				return _useProcessExecutor;
			}
			internal set {
				_useProcessExecutor = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether process element or business process parameters are serialized for the compiled processes.
		/// </summary>
		public bool UseCompiledProcessParamsSerialization {
			get {
				return _useCompiledProcessParamsSerialization;
			}
			internal set {
				_useCompiledProcessParamsSerialization = value;
			}
		}

		/// <summary>
		/// Gets the sdk help url.
		/// </summary>
		public string SdkHelpUrl {
			get {
				return _sdkHelpUrl;
			}
		}

		/// <summary>
		/// Gets or sets value of ssp user registration license package.
		/// </summary>
		public string SspUserRegistrationLicPackage { get; internal set; }

		/// <summary>
		/// Gets or sets a value indicating whether to use cached class instances in ClientUnitSchemaManager.
		/// </summary>
		public bool UseClientUnitInstanceCache {
			get {
				return _useClientUnitInstanceCache;
			}
			internal set {
				_useClientUnitInstanceCache = value;
			}
		}

		/// <summary>
		/// Service where located info about payment to support.
		/// </summary>
		public string ConsumerInfoServiceAccessInfoPageUri {
			get {
				// The value is cached after the first read, but it is read again from the
				// connection strings whenever the cached value is null or empty.
				if (StringUtilities.IsNullOrEmpty(_consumerInfoServiceAccessInfoPageUri)) {
					var connection = ConnectionStrings[ConsumerInfoServiceAccessInfoPageUriName];
					_consumerInfoServiceAccessInfoPageUri = connection.ConnectionString;
				}
				return _consumerInfoServiceAccessInfoPageUri;
			}
		}

		/// <summary>
		/// Service where applications can ask information about their.
		/// </summary>
		public string ConsumerInfoServiceUri {
			get {
				if (StringUtilities.IsNullOrEmpty(_consumerInfoServiceUri)) {
					var connection = ConnectionStrings[ConsumerInfoServiceUriName];
					_consumerInfoServiceUri = connection.ConnectionString;
				}
				return _consumerInfoServiceUri;
			}
		}

		/// <summary>
		/// Logstash configuration files folder path.
		/// </summary>
		public string LogstashConfigFolderPath {
			get {
				if (StringUtilities.IsNullOrEmpty(_logstashConfigFolderPath)) {
					var connection = ConnectionStrings[LogstashConfigFolderPathName];
					// This needs Workspace to be set, because the path is prepared with the
					// workspace name.
					_logstashConfigFolderPath = Packages.WorkspaceBuilder.PrepareWorkspacePath(
						connection.ConnectionString, Workspace.Name);
				}
				return _logstashConfigFolderPath;
			}
		}

		/// <summary>
		/// ElasticSearch credentials used for  requests.
		/// </summary>
		public string ElasticSearchCredentials {
			get {
				if (StringUtilities.IsNullOrEmpty(_elasticSearchCredentials)) {
					var connection = ConnectionStrings[ElasticSearchCredentialsName];
					_elasticSearchCredentials = connection.ConnectionString;
				}
				return _elasticSearchCredentials;
			}
		}

		/// <summary>
		/// Authentication by specific override data.
		/// </summary>
		public bool UsePathThroughAuthentication {
			get {
				return _usePathThroughAuthentication;
			}
		}

		/// <summary>
		/// Gets or sets application mls connection string.
		/// </summary>
		public string MlsConnectionString {
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets maximum count of records in queries.
		/// </summary>
		public int MaxEntityRowCount {
			get;
			internal set;
		}

		/// <summary>
		/// Use user dn for authentication to LDAP server.
		/// </summary>
		public bool UseLoginUserLDAPEntryDN {
			get;
			internal set;
		}

		/// <summary>
		/// Gets workspace identifier.
		/// </summary>
		public Guid WorkspaceId {
			get {
				return Workspace.Id;
			}
		}

		/// <summary>
		/// Gets or sets partner identity provider.
		/// </summary>
		public string PartnerIdP {
			get {
				return _partnerIdP;
			}
			internal set {
				_partnerIdP = value;
			}
		}

		/// <summary>
		/// Gets or sets field name in SAML response with user name.
		/// </summary>
		public string SamlNameFieldName {
			get {
				return _samlNameFieldName;
			}
			protected set {
				_samlNameFieldName = value;
			}
		}

		/// <summary>
		/// Gets or sets field name in SAML response with user roles.
		/// </summary>
		public string SamlRoleFieldName {
			get {
				return _samlRoleFieldName;
			}
			protected set {
				_samlRoleFieldName = value;
			}
		}

		/// <summary>
		/// Gets or sets default user type.
		/// </summary>
		public string DefUserType {
			get {
				return _defUserType;
			}
			protected set {
				_defUserType = value;
			}
		}

		#endregion

		#region Methods: Private
		private void InitializeSystemUserConnection(ConfigurationSection schemaManagerProviderConfigurationSection) {
			// The workspace must exist before its schema manager provider is initialized and
			// before the system user connection initializes.
			Workspace = new Norlelia.Core.Configuration.SysWorkspace(SystemUserConnection);
			Workspace.SchemaManagerProvider.Initialize(schemaManagerProviderConfigurationSection);
			SystemUserConnection.Initialize();
			if (!WithoutConnectionToDB) {
				// Login is skipped when running without a database, but the connection is still
				// initialized.
				SystemUserConnection.Login(null);
			}
		}

		/// <summary>
		/// Returns application mls connection string.
		/// </summary>
		private string GetMlsConnectionString() {
			var mlsConnectionString = StringUtilities.Empty;
			if (AppSettings.RootConfiguration != null) {
				var mlsConnectionStringSettings =
					AppSettings.RootConfiguration.ConnectionStrings.ConnectionStrings[MlsConnectionStringName];
				// A missing root configuration or mls entry yields an empty string.
				mlsConnectionString = mlsConnectionStringSettings == null
					? StringUtilities.Empty
					: mlsConnectionStringSettings.ConnectionString;
			}
			return mlsConnectionString;
		}

		/// <summary>
		/// Disposes application connection.
		/// </summary>
		/// <param name="disposing">Sign that means managed resources need be clean.</param>
		private void Dispose(bool disposing) {
			// Repeated calls do nothing. Managed objects are released only on an explicit Dispose;
			// the finalizer path only marks the instance as disposed.
			if (!_disposed) {
				if (disposing) {
					if (_appManagerProvider != null) {
						_appManagerProvider.Clear();
						_appManagerProvider = null;
					}
					if (_systemUserConnection != null) {
						_systemUserConnection.Dispose();
						_systemUserConnection = null;
					}
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Gets application version from excess configuration parameters.
		/// </summary>
		/// <returns><see cref="Version"/>System.Version</returns>
		private Version GetConfigurationVersion()	{
			// The setting is read from the database on every call, bypassing the cache. The
			// Version constructor throws if the stored string is null or is not in a.b[.c[.d]]
			// form.
			return new Version((string)SystemUserConnection.GetDefSettingsValueWithoutCaching("ConfigurationVersion"));
		}

		/// <summary>
		/// Fills the data and cache stores from configuration file.
		/// </summary>
		private void InitializeStoreAdapters() {
			var dataSection = AppSettings.StoreDataAdaptersConfigurationSection as StoreAdaptersConfigurationSection;
			// The data adapters section is required and is processed before the cache section. A
			// missing section stops startup with AppStartupException.
			if (dataSection == null) {
				throw new AppStartupException(new LocalizableString(
					"Norlelia.Core", "AppConnection.Exception.StoreDataAdaptersConfigurationSectionDoesNotExist"));
			}
			InitializeStoreAdaptersSection(dataSection, typeof(DataLevel));
			var cacheSection = AppSettings.StoreCacheAdaptersConfigurationSection as StoreAdaptersConfigurationSection;
			if (cacheSection == null) {
				throw new AppStartupException(new LocalizableString(
					"Norlelia.Core", "AppConnection.Exception.StoreCacheAdaptersConfigurationSectionDoesNotExist"));
			}
			InitializeStoreAdaptersSection(cacheSection, typeof(CacheLevel));
		}

		/// <summary>
		/// Fills the sys setting rules from configuration file.
		/// </summary>
		private void InitializeSysSettingsRules() {
			var rules = new List<SysSettingRule>();
			var sysSettingsConfig = AppSettings.SysSettingsConfigurationSection as SysSettingsConfigurationSection;
			if (sysSettingsConfig == null) {
				// With no section, the rules field is left untouched, and SysSettingRules lazily
				// returns an empty list.
				return;
			}
			foreach (SysSettingConfigurationElement configSysSetting in sysSettingsConfig.SysSettings) {
				SysSettingRuleType valueType;
				// Both parses ignore case. An entry whose value type or operation does not parse
				// is silently skipped, not reported.
				var parsedSysSettingValueType = Enum.TryParse(configSysSetting.ValueType, true, out valueType);
				SysSettingRuleOperation operation;
				var parsedSysSettingRuleOperation = Enum.TryParse(
					configSysSetting.Operation, true, out operation);
				if (parsedSysSettingValueType && parsedSysSettingRuleOperation) {
					var sysSetting = new SysSettingRule(
						configSysSetting.Key, configSysSetting.Value, valueType, operation);
					rules.Add(sysSetting);
				}
			}
			_sysSettingRules = rules;
		}

		/// <summary>
		/// Iterates and fills the any store section specified in configuration file. 
		/// </summary>
		/// <param name="section">Section store of certain type (data/ cache).</param>
		/// <param name="levelType">Store level type.</param>
		private void InitializeStoreAdaptersSection(StoreAdaptersConfigurationSection section, Type levelType) {
			foreach (StoreAdaptersSectionElement adapterConfig in section.StoreAdapters) {
				// Adapter and proxy types need a public parameterless constructor, because
				// Activator.CreateInstance is used.
				var adapter = Activator.CreateInstance(adapterConfig.AdapterType);
				// Enum.Parse throws if the configured level name is not a member of the level
				// enum, and that aborts startup.
				var level = Enum.Parse(levelType, adapterConfig.LevelName);
				InitializeStoreParameters(adapter as IBaseStore, adapterConfig.Parameters);
				if (level is DataLevel) {
					// When two adapters in the section name the same level, the later one silently
					// replaces the earlier one.
					Store.Store.Data[(DataLevel)level] = (adapter as IDataStore);
				} else if (level is CacheLevel) {
					// Fill base, first level of cache store.
					ICacheStore store = (adapter as ICacheStore);
					// Create cache store proxies instances and encapsulate each other uniformly.
					foreach (ProxyElement proxyConfig in adapterConfig.Proxies) {
						// Each proxy wraps the store built so far, so the last proxy listed
						// becomes the outermost layer. Example: base B with proxies P1 then P2
						// gives P2 -> P1 -> B, and that chain is what gets registered for the
						// level.
						var proxy = (ICacheStoreProxy)Activator.CreateInstance(proxyConfig.Type);
						InitializeStoreParameters(proxy, proxyConfig.Parameters);
						proxy.CacheStore = store;
						store = proxy;
					}
					Store.Store.Cache[(CacheLevel)level] = store;
				}
			}
		}

		/// <summary>
		/// Iterates sotre section cparameters configure store with given parameters.
		/// </summary>
		/// <param name="store">Base store.</param>
		/// <param name="parametersConfig">Collection of store parameters specified in configuration file.</param>
		private void InitializeStoreParameters(IBaseStore store, ParameterElementCollection parametersConfig) {
			var parameters = new Dictionary<string, string>();
			foreach (ParameterElement configParameter in parametersConfig) {
				// Dictionary.Add throws if one store element lists the same parameter name twice.
				parameters.Add(configParameter.Name, configParameter.Value);
			}
			store.Initialize(parameters);
		}

		/// <summary>
		/// Initializes workspace.
		/// </summary>
		/// <param name="workspace">Workspace.</param>
		/// <param name="dependenciesInitializer">Delegate for initialize workspace dependencies.</param>
		private void InitializeWorkspace(Configuration.SysWorkspace workspace, Action dependenciesInitializer) {
			// The assembly is loaded before the dependencies are bound, because
			// InitializeClassFactoryBinding skips the class factory unless the workspace assembly
			// is initialized. A load failure leaves the assembly null, and startup continues
			// without class factory binding or features.
			System.Reflection.Assembly workspaceAsssembly = GetWorkspaceAssembly(workspace);
			InitializeDependencies(workspace, dependenciesInitializer);
			workspace.SchemaManagerProvider.Initialize(_appSettings.SchemaManagerProviderConfigurationSection);
			// The system user connection logged in with the managers of the workspace built before this one was read
			// (InitializeSystemUserConnection's, of no packages): it takes them anew from this workspace.
			SystemUserConnection.RefreshSchemaManagersItems();
			// This is built from the Workspace property; both public callers pass that same
			// instance as the workspace argument.
			workspace.ResourceStorage = new SchemaResourceStorage(Workspace);
			// If the workspace has no repository URI, it falls back to the defRepositoryUri
			// connection string. If that entry is missing, the URI stays empty.
			if (string.IsNullOrEmpty(workspace.RepositoryUri)) {
				ConnectionStringSettings workspaceSourceControlConnectionStringSettings =
					AppSettings.RootConfiguration.ConnectionStrings.ConnectionStrings[DefRepositoryUriConnectionStringName];
				if (workspaceSourceControlConnectionStringSettings != null) {
					workspace.RepositoryUri = workspaceSourceControlConnectionStringSettings.ConnectionString;
				}
			}
			var workspaceWorkingCopyPath = workspace.WorkingCopyPath;
			var workspaceName = workspace.Name;
			// A blank working copy path is replaced by the default path from defWorkingCopyPath,
			// which may be empty. A non-blank path is prepared with the workspace name.
			workspace.WorkingCopyPath = string.IsNullOrWhiteSpace(workspaceWorkingCopyPath)
				? GetWorkspaceDefaultWorkingCopyPath(workspaceName)
				: Packages.WorkspaceBuilder.PrepareWorkspacePath(workspaceWorkingCopyPath, workspaceName);
			LoadWorkspaceFeaturesList(workspaceAsssembly);

		}

		/// <summary>
		/// Loads workspace features list from workspace assembly.
		/// </summary>
		/// <param name="assembly"> Workspace assembly. </param>
		private void LoadWorkspaceFeaturesList(System.Reflection.Assembly assembly){
			if (assembly == null) {
				return;
			}
			ICompatibilityFeatures versionUpFeature;
			try {
				// The features type is looked up by its fixed full name inside the workspace
				// assembly. If it is absent, or does not implement ICompatibilityFeatures, the
				// feature list is left as it was.
				var versionUpType = assembly.GetType(WorkspaceFeaturesFullTypeName);
				if (versionUpType == null) {
					return;
				}
				versionUpFeature = Activator.CreateInstance(versionUpType) as ICompatibilityFeatures;
				if (versionUpFeature == null) {
					return;
				}
			} catch (Exception ex) {
				var message = new LocalizableString("Norlelia.Core", "AppConnection.Exception.WorkspaceFeaturesLoadGeneralError");
				_log.Error(message, ex);
				return;
			}
			IList<string> features = versionUpFeature.GetFeatures();
			// Clear runs only after a feature provider was created, so any earlier return keeps
			// the previous list. Clear raises CollectionChanged, which drops the cached client
			// script. Exceptions from GetFeatures are outside the try block and propagate.
			_workspaceFeatures.Clear();
			_workspaceFeatures.AddRange(features);
		}

		/// <summary>
		/// Loads AllowedLocation settings.
		/// </summary>
		private void LoadAllowedLocations() {
			string allowedLocations = ConfigurationManager.AppSettings[AllowedLocationsSettingName];
			// The split uses ';' and does not trim, so "a;b;" gives "a", "b", "". A missing or
			// empty setting keeps the current array, which starts empty.
			_allowedLocations = (!string.IsNullOrEmpty(allowedLocations)) ? allowedLocations.Split(new[] { ';' }) : _allowedLocations;
		}

		/// <summary>
		/// Any change to the feature list makes WorkspaceFeaturesClientScript rebuild the script on
		/// its next read.
		/// </summary>
		private void OnWorkspaceFeaturesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			_isWorkspaceFeaturesClientScriptInitialized = false;
		}

		/// <summary>
		/// Returns client script of workspace features.
		/// </summary>
		/// <param name="workspaceFeatures">Workspace features.</param>
		/// <returns>Client script of workspace features.</returns>
		private string GetWorkspaceFeaturesClientScript(ICollection<string> workspaceFeatures) {
			string clientScript = string.Empty;
			// An empty feature list gives an empty string, not a script. Example: features "A" and
			// "B" give an object { 'A': true, 'B': true, }, and hasFeature returns true only for
			// those two names.
			if (workspaceFeatures.Count > 0) {
				var builder = new StringBuilder();
				builder.AppendLine(@"
					Norlelia.WorkspaceFeatures = function() {
						var features = {");
				foreach (string feature in workspaceFeatures) {
					builder.Append("'");
					builder.Append(feature);
					builder.AppendLine("': true,");
				}
				builder.AppendLine(@"
						};

						return {
							hasFeature: function(feature) {
								return features[feature] === true;
							}
						};
					}();");
				clientScript = builder.ToString();
			}
			return clientScript;
		}

		private System.Reflection.Assembly GetWorkspaceAssembly(Norlelia.Core.Configuration.SysWorkspace workspace) {
			IWorkspaceAssemblyLoader assemblyLoader = DesignModeFactory.GetWorkspaceAssemblyLoader();
			System.Reflection.Assembly result = null;
			// Every load failure ends the same way: the workspace assembly is cleared, null is
			// returned, and the error is logged instead of thrown.
			Action<string, Exception> exceptionHandler = (message, ex) => {
				workspace.WorkspaceAssembly = null;
				result = null;
				_log.Error(message, ex);
			};
			try {
				result = assemblyLoader.LoadAssemblyToWorkspace(workspace);
				if (result != null) {
					// GetTypes forces every type to load now, so a ReflectionTypeLoadException
					// shows up here and is logged, instead of surfacing at some later, unrelated
					// call.
					result.GetTypes();
				}
			} catch (System.Reflection.ReflectionTypeLoadException ex) {
				var message = new LocalizableString("Norlelia.Core", "AppConnection.Exception.LoadAssemblyError");
				var sb = new StringBuilder();
				sb.AppendLine(message);
				// Loader exceptions often repeat the same message for many types. Only the first
				// exception of each distinct message is listed, so the log stays short.
				ex.LoaderExceptions.GroupBy(exception => exception.Message)
					.Select(exception => { return exception.First(); } )
					.ForEach(exception => { sb.AppendLine(exception.Message); });
				exceptionHandler(sb.ToString(), ex);
			} catch (Exception ex) {
				var message = new LocalizableString("Norlelia.Core", "AppConnection.Exception.LoadAssemblyError");
				exceptionHandler(message, ex);
			}
			return result;
		}

		private void InitializeDependencies(Norlelia.Core.Configuration.SysWorkspace workspace, Action dependenciesInitializer) {
			InitializeClassFactoryBinding(workspace);
			// _coreBindingsInitialized is static, so it is shared by every AppConnection in the
			// application domain. With schema manager DI on, the initializer runs only for the
			// first workspace initialized in the domain. With DI off, it runs on every call. The
			// flag is set even when no initializer is passed.
			if (!_coreBindingsInitialized || !GlobalAppSettings.UseSchemaManagersDI) {
				if (dependenciesInitializer != null) {
					dependenciesInitializer();
				}
				_coreBindingsInitialized = true;
			}
		}

		private void InitializeClassFactoryBinding(Core.Configuration.SysWorkspace workspace) {
			if (!workspace.IsWorkspaceAssemblyInitialized) {
				return;
			}
			ClassFactory.Initialize(workspace.WorkspaceAssembly);
			ClassFactory.Bind<UserConnection>(CoreApiContainer.Resolve<UserConnection>);
		}

		/// <summary>
		/// Returns setting value from AppSettings in ConfigurationManager.
		/// </summary>
		/// <param name="settingName">Setting name/</param>
		/// <param name="defValue">Default value.</param>
		/// <exception cref="ArgumentNullOrEmptyException" />
		/// <returns>Setting value from AppSettings in ConfigurationManager.</returns>
		private int GetIntValueFromAppSettings(string settingName, int defValue = 0) {
			if (string.IsNullOrWhiteSpace(settingName)) {
				throw new ArgumentNullOrEmptyException("settingName");
			}
			string connectionPoolSetting = ConfigurationManager.AppSettings[settingName];
			if (!string.IsNullOrEmpty(connectionPoolSetting)) {
				// Convert.ToInt32 throws FormatException for non-numeric text. Only a null or
				// empty value falls back to defValue.
				return Convert.ToInt32(connectionPoolSetting);
			}
			return defValue;
		}

		/// <summary>
		/// Returns setting value from AppSettings in ConfigurationManager.
		/// </summary>
		/// <param name="settingName">Setting name/</param>
		/// <param name="defValue">Default value.</param>
		/// <exception cref="ArgumentNullOrEmptyException" />
		/// <returns>Setting value from AppSettings in ConfigurationManager.</returns>
		private bool GetBooleanValueFromAppSettings(string settingName, bool defValue = false) {
			if (string.IsNullOrWhiteSpace(settingName)) {
				throw new ArgumentNullOrEmptyException("settingName");
			}
			string connectionPoolSetting = ConfigurationManager.AppSettings[settingName];
			if (!string.IsNullOrEmpty(connectionPoolSetting)) {
				// Convert.ToBoolean accepts only "true" or "false", in any case. A value such as
				// "1" or "yes" throws FormatException.
				return Convert.ToBoolean(connectionPoolSetting);
			}
			return defValue;
		}

		/// <summary>
		/// Returns setting value from AppSettings in ConfigurationManager.
		/// </summary>
		/// <param name="settingName">Setting name/</param>
		/// <param name="separator">Values separator.</param>
		/// <exception cref="ArgumentNullOrEmptyException" />
		/// <returns>Setting value from AppSettings in ConfigurationManager.</returns>
		private IEnumerable<string> GetListValuesFromAppSettings(string settingName, char separator = ',') {
			if (string.IsNullOrWhiteSpace(settingName)) {
				throw new ArgumentNullOrEmptyException("settingName");
			}
			string connectionPoolSetting = ConfigurationManager.AppSettings[settingName];
			if (string.IsNullOrEmpty(connectionPoolSetting)) {
				return new List<string> ();
			}
			// Items are trimmed but empty items are kept. Example: "A, ,B" gives "A", "", "B". The
			// split is deferred, so it runs again on each enumeration.
			return connectionPoolSetting.Split(separator).Select(value => value.Trim());
		}

		/// <summary>
		/// Returns credentials value of user management from AppSettings in ConfigurationManager.
		/// </summary>
		/// <returns>Credentials value of user management from AppSettings in ConfigurationManager.</returns>
		private string[] GetUserManagementCredentialsAppSettings() {
			string sauName = ConfigurationManager.AppSettings[UserManagementSauNameSettingName];
			string sauPassword = ConfigurationManager.AppSettings[UserManagementSauPasswordSettingName];
			// Both name and password must be set. If either is missing the result is null;
			// otherwise it is { name, password } in that order.
			if (StringUtilities.IsNullOrEmpty(sauName) || StringUtilities.IsNullOrEmpty(sauPassword)) {
				return null;
			}
			return new string[] { sauName, sauPassword };
		}

		private string GetDefaultWorkingCopyPath(string connectionStringName, string workspaceName) {
			ConnectionStringSettings workspaceSourceControlConnectionStringSettings =
					AppSettings.RootConfiguration.ConnectionStrings.ConnectionStrings[connectionStringName];
			if (workspaceSourceControlConnectionStringSettings != null) {
				return Packages.WorkspaceBuilder.PrepareWorkspacePath(
					workspaceSourceControlConnectionStringSettings.ConnectionString, workspaceName);
			}
			// When the connection string entry is missing, the result is an empty string, not
			// null.
			return string.Empty;
		}

		private void CheckSettingsCompatibility() {
			// Static file content and file design mode cannot be enabled together. Startup fails
			// with NotSupportedException if both are set.
			if (GlobalAppSettings.UseStaticFileContent && GetIsFileDesignModeEnabled()) {
				throw new NotSupportedException(new LocalizableString(
					"Norlelia.Core", "AppConnection.Exception.FileDesignModeAndStaticFileContentOptionsAreEnabled"));
			}
		}

		#endregion

		#region Methods: Internal, Vitual

		/// <summary>
		/// Returns the culture list.
		/// </summary>
		internal virtual IList<System.Globalization.CultureInfo> GetCultures() {
			return Norlelia.Core.Configuration.SysCulture.GetCultures(SystemUserConnection);
		}

		/// <summary>
		/// Sets the primary culture in resource storage.
		/// </summary>
		internal virtual void SetPrimaryCultureInResourceStorage() {
			var primaryCultureId = Guid.Empty;
			// The unboxing cast throws if the setting is null. GetCultureInfo throws
			// CultureNotFoundException if the stored culture name is unknown to the platform.
			primaryCultureId = (Guid)SystemUserConnection.GetDefSettingsValueWithoutCaching("PrimaryCulture");
			var sysCulture = new Core.Configuration.SysCulture(SystemUserConnection);
			sysCulture.FetchFromDB(primaryCultureId);
			var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(sysCulture.Name);
			GeneralResourceStorage.SetDefCulture(primaryCultureId, cultureInfo);
			GeneralResourceStorage.CurrentCulture = cultureInfo;
		}

		/// <summary>
		/// Checks configuration version.
		/// </summary>
		internal void CheckConfigurationVersion() {
			var configurationVersion = GetConfigurationVersion();
			Version coreVersion = AssemblyUtilities.GetExecutingAssemblyVersion();
			if (coreVersion.Major == configurationVersion.Major
				&& coreVersion.Minor == configurationVersion.Minor
				&& coreVersion.Build == configurationVersion.Build) {
				return;
			}
			throw new AppStartupException(string.Format(
				new LocalizableString("Norlelia.Core", "AppConnection.Exception.CoreAndConfigurationVersionsAreIncompatibleError"),
				coreVersion, configurationVersion));
		}

		/// <summary>
		/// Try to find offset fetch (OF) optimization.
		/// </summary>
		internal void UpdateUseOffsetFetchSettingState() {
			// The probe runs only when offset paging is already on, so it can only switch the
			// setting off, never on.
			if (GlobalAppSettings.UseOffsetFetchPaging) {
				using (DBExecutor connection = SystemUserConnection.EnsureDBConnection()) {
					GlobalAppSettings.UseOffsetFetchPaging = connection.IsOffsetPagingFeatureEnabled;
				}
			}
		}

		internal IDictionary<string, IList<string>> GetEntitiesWithDateColumn() {
			var result = new Dictionary<string, IList<string>>();
			if (_entitiesWithDateColumn != null) {
				result = _entitiesWithDateColumn.Cast<DictionaryEntry>()
					.ToDictionary(
						kvp => kvp.Key.ToString(),
						kvp => (IList<string>)kvp.Value.ToString().Split(',').ToList());
			}
			return result;
		}

		#endregion

		#region Methods: Protected

		protected internal virtual void InitializeCulture() {
			var cultures = GetCultures();
			// The culture cache is cleared first so cultures removed from the database do not
			// linger. The primary culture is set only after the full list has been added.
			GeneralResourceStorage.ClearCultureCache();
			GeneralResourceStorage.AddCultureInfo(cultures);
			SetPrimaryCultureInResourceStorage();
		}
		
		#endregion

		#region Methods: Public

		/// <summary>
		/// Initializes completely the application in current domain.
		/// 1. Fills application properties from configuration file.
		/// 2. Initializes resource storage.
		/// 3. Initializes application user connection.
		/// 4. Initializes core library bindings.
		/// 5. Checks configuration version.
		/// </summary>
		/// <param name="appConfigurationSectionGroup">Application configuration section group.</param>
		public void Initialize(ConfigurationSectionGroup appConfigurationSectionGroup) {
			// Order matters in this method. Store adapters must exist before the manager provider
			// and the system user connection use them. The file design mode settings and
			// GlobalAppSettings must be set before CheckSettingsCompatibility reads them.
			// UpdateUseOffsetFetchSettingState runs last because it reads GlobalAppSettings and
			// opens a database connection.
			_appSettings = (AppConfigurationSectionGroup)appConfigurationSectionGroup;
			if (_appSettings != null && _appSettings.Authentication != null) {
				// The flag is read by reflection from the authentication section and cast to bool.
				// Without that section it keeps its default of false.
				this._useIPRestriction = (bool)ReflectionUtilities.GetPropertyValue(_appSettings.Authentication, "UseIPRestriction");
			}
			InitializeStoreAdapters();
			InitializeSysSettingsRules();
			ConfigurationSection managerProviderConfigurationSection = _appSettings.ManagerProviderConfigurationSection;
			AppManagerProvider.Initialize(managerProviderConfigurationSection, ManagerScope.app);
			ResourceConfigurationSectionGroup resourceGroup =
				(ResourceConfigurationSectionGroup)AppSettings.ResourcesConfigurationSectionGroup;
			// LicManager is taken from the manager provider, so it exists only after
			// AppManagerProvider.Initialize. Before that, IsDemoMode returns false.
			LicManager = (LicManager)AppManagerProvider.GetManager("LicManager");
			// Set absolute path for resource directory
			resourceGroup.GeneralSettingsSection.ResourceDirectory = FileUtilities.MakeAbsolutePath(
				AppDomain.CurrentDomain.BaseDirectory, resourceGroup.GeneralSettingsSection.ResourceDirectory);
			resourceGroup.GeneralSettingsSection.UIResourceDirectory = FileUtilities.MakeAbsolutePath(
				AppDomain.CurrentDomain.BaseDirectory, resourceGroup.GeneralSettingsSection.UIResourceDirectory);
			GeneralResourceStorage.Initialize(resourceGroup);
			if (_appSettings.DBConfigurationSectionGroup != null) {
				InitializeSystemUserConnection(_appSettings.SchemaManagerProviderConfigurationSection);
			}
			// Without a database connection, the version check, culture setup and system user
			// culture are all skipped.
			if (!WithoutConnectionToDB) {
				// Checking the configuration Version.
				if (_appSettings.DBConfigurationSectionGroup != null && IsCheckConfigurationVersion) {
					CheckConfigurationVersion();
				}
				InitializeCulture();
				var systemUser = SystemUserConnection.CurrentUser;
				if (systemUser != null) {
					// DefCultureId is the primary culture that InitializeCulture has just set, so
					// the system user follows the database's primary culture.
					systemUser.SysCultureId = GeneralResourceStorage.DefCultureId;
				}
			}
			if (_appSettings.FileDesignModeSection != null) {
				_fileDesignModeSettings = (FileDesignModeSection)_appSettings.FileDesignModeSection;
			}
			GlobalAppSettings.Initialize(ConfigurationManager.AppSettings);
			CheckSettingsCompatibility();
			_autoUpdateOnCommit = GetBooleanValueFromAppSettings(AutoUpdateOnCommitSettingName);
			_autoUpdateDBStructure = GetBooleanValueFromAppSettings(AutoUpdateDBStructureSettingName);
			_autoInstallSqlScript = GetBooleanValueFromAppSettings(AutoInstallSqlScriptSettingName);
			_autoInstallPackageData = GetBooleanValueFromAppSettings(AutoInstallPackageDataSettingName);
			_autoRegenerateSchemaSources = GetBooleanValueFromAppSettings(AutoRegenerateSchemaSourcesSettingName);
			// UseSvn is the only flag here that defaults to true when the setting is missing.
			_useSvn = GetBooleanValueFromAppSettings(UseSvnSettingName, true);
			_useSchemaChecksum = GetBooleanValueFromAppSettings(UseSchemaChecksumName);
			_useSlo = GetBooleanValueFromAppSettings("UseSlo");
			_usePathThroughAuthentication = GetBooleanValueFromAppSettings(UsePathThroughAuthenticationSettingName);
			_partnerIdP = ConfigurationManager.AppSettings["PartnerIdP"];
			_samlNameFieldName = ConfigurationManager.AppSettings["SAMLNameFieldName"];
			_samlRoleFieldName = ConfigurationManager.AppSettings["SAMLRoleFieldName"];
			_defUserType = ConfigurationManager.AppSettings["DefUserType"];
			_useIncludeDependenciesSource = GetBooleanValueFromAppSettings(UseIncludeDependenciesSourceSettingName);
			_userManagementCredentials = GetUserManagementCredentialsAppSettings();
			_compileByManagerDependencies = GetBooleanValueFromAppSettings(CompileByManagerDependenciesSettingName);
			_useExtendClientUnit = GetBooleanValueFromAppSettings("UseExtendClientUnit");
			_showClientUnitSchemaParentElements = GetBooleanValueFromAppSettings("ShowClientUnitSchemaParentElements");
			_useForMobileOnly = GetBooleanValueFromAppSettings("UseForMobileOnly");
			_useFlowEngine = GetBooleanValueFromAppSettings("UseFlowEngine");
			_useProcessExecutor = GetBooleanValueFromAppSettings("UseProcessExecutor");
			_useCompiledProcessParamsSerialization = GetBooleanValueFromAppSettings("UseCompiledProcessParamsSerialization");
			_useClientUnitInstanceCache = GetBooleanValueFromAppSettings("UseClientUnitInstanceCache");
			_restrictedSelectSchemaAccessNames = GetListValuesFromAppSettings("DataServiceRestrictedSelectSchemas");
			_restrictedModifySchemaAccessNames = GetListValuesFromAppSettings("DataServiceRestrictedModifySchemas");
			_sdkHelpUrl = ConfigurationManager.AppSettings["SdkHelpUrl"];
			_useUtcForDate = GetBooleanValueFromAppSettings("UseUtcForDate");
			// Without an entitiesWithDateColumn section this is null, and
			// GetEntitiesWithDateColumn then returns an empty dictionary.
			_entitiesWithDateColumn = (Hashtable)ConfigurationManager.GetSection("entitiesWithDateColumn");
			_useSourceControlAuthentication = GetBooleanValueFromAppSettings(UseSourceControlAuthenticationSettingName);
			UseLoginUserLDAPEntryDN = GetBooleanValueFromAppSettings(UseLoginUserLDAPEntryDNSettingName);
			SspUserRegistrationLicPackage = ConfigurationManager.AppSettings[SspUserRegistrationLicPackageName];
			MlsConnectionString = GetMlsConnectionString();
			// 0 is the value used when the setting is missing.
			MaxEntityRowCount = GetIntValueFromAppSettings("MaxEntityRowCount", 0);
			AddAdditionalInfoInSqlQuery = GetBooleanValueFromAppSettings("AddAdditionalInfoInSqlQuery");
			LoadAllowedLocations();
			UpdateUseOffsetFetchSettingState();
		}

		/// <summary>
		/// Initializes the workspace with specific number. Throw an exception if the system
		/// has no worspace with specific number.
		/// </summary>
		/// <param name="workspaceNumber">The ordinal number of workspace.</param>
		/// <param name="dependenciesInitializer">The delegate for initialize workspace dependencies.</param>
		/// <exception cref="ArgumentOutOfRangeException">The exception that is thrown when the
		/// workspace number is less than zero.</exception>
		/// <exception cref="ItemNotFoundException">The exception is contains custom message that
		/// workspace is not initialized.</exception>
		public void InitializeWorkspace(int workspaceNumber, Action dependenciesInitializer = null) {
			if (workspaceNumber < 0) {
				throw new ArgumentOutOfRangeException("workspaceNumber");
			}
			// This returns early only when the loaded workspace already has the requested number,
			// so repeated calls with the same number do no database work.
			if (Workspace != null && Workspace.IsColumnValueLoaded("Number") &&
				Workspace.Number == workspaceNumber) {
				return;
			}
			// Locking on SystemUserConnection serializes this method with the other workspace
			// initializer and with GetWorkspaceAssemblyVersion, since all of them share that
			// connection.
			lock (SystemUserConnection) {
				// Workspace is replaced before the lookup. If no matching row is found, it still
				// holds this unfetched instance when the exception is thrown.
				Workspace = new Norlelia.Core.Configuration.SysWorkspace(SystemUserConnection);
				Guid worspaceId;
				using (DBExecutor dbExecutor = SystemUserConnection.EnsureDBConnection()) {
					var sqlText = SystemUserConnection.DBEngine.GetWorkspaceIdByNumberSelectSqlText();
					var queryParameters = new QueryParameterCollection {
						new QueryParameter("WorkspaceNumber", workspaceNumber, "Integer")
					};
					worspaceId = dbExecutor.ExecuteScalar<Guid>(sqlText, queryParameters);
				}
				if (Workspace.FetchFromDB(worspaceId)) {
					InitializeWorkspace(Workspace, dependenciesInitializer);
					return;
				}
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.Core", "WorkspaceCollection.Exception.ItemNotFoundBy.Number"),
					workspaceNumber.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Initializes the workspace with specific name. Throw an exception if the system
		/// has no worspace with specific name.
		/// </summary>
		/// <param name="workspaceName">The Name of the workspace.</param>
		/// <param name="dependenciesInitializer">The delegate for initialize workspace dependencies.</param>
		/// <exception cref="ArgumentNullOrEmptyException">The exception that is thrown when the
		/// workspace name is empty.</exception>
		/// <exception cref="ItemNotFoundException">The exception is contains custom message that
		/// workspace is not initialized.</exception>
		public void InitializeWorkspace(string workspaceName, Action dependenciesInitializer = null) {
			if (string.IsNullOrEmpty(workspaceName)) {
				throw new ArgumentNullOrEmptyException("workspaceName");
			} if (Workspace != null && Workspace.IsColumnValueLoaded("Name") &&
				Workspace.Name == workspaceName) {
				return;
			}
			lock (SystemUserConnection) {
				Workspace = new Norlelia.Core.Configuration.SysWorkspace(SystemUserConnection);
				if (Workspace.FetchFromDB("Name", workspaceName)) {
					InitializeWorkspace(Workspace, dependenciesInitializer);
					return;
				}
				throw new ItemNotFoundException(
					new LocalizableString("Norlelia.Core", "WorkspaceCollection.Exception.ItemNotFoundBy.Name"),
					workspaceName);
			}
		}

		/// <summary>
		/// Returns the version of application workspace assembly.
		/// </summary>
		public int? GetWorkspaceAssemblyVersion() {
			var select = new Select(SystemUserConnection).Column("Version").From("SysWorkspace")
				.Where("Id").IsEqual(new QueryParameter(Workspace.Id));
			lock (SystemUserConnection) {
				using (DBExecutor executor = SystemUserConnection.EnsureDBConnection()) {
					using (System.Data.IDataReader reader = select.ExecuteReader(executor)) {
						// Returns null when the workspace has no row. Workspace must be set,
						// because its Id is read while the query is built.
						if (reader.Read()) {
							return reader.GetColumnValue<int>("Version");
						}
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Closes application connection.
		/// </summary>
		public void Close() {
			Dispose();
		}

		/// <summary>
		/// Disposes application connection.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public bool HasWorkspaceFeature(string feature) {
			// Features match exactly, using the collection's default string comparison, which is
			// case-sensitive.
			return _workspaceFeatures.Contains(feature);
		}

		public string GetWorkspaceDefaultWorkingCopyPath(string workspaceName) {
			return GetDefaultWorkingCopyPath(DefWorkingCopyPathConnectionStringName, workspaceName);
		}

		/// <summary>
		/// Returns default packages working copy path.
		/// </summary>
		/// <param name="workspaceName">Workspace name.</param>
		/// <returns>Default packages working copy path.</returns>
		public string GetPackagesDefaultWorkingCopyPath(string workspaceName) {
			// In file design mode, the package path comes from the design mode path builder and
			// the connection string is ignored.
			if (FileDesignModeSettings != null && FileDesignModeSettings.Enabled) {
				return DesignMode.FileDesignModePathBuilder.GetWorkspacePackagesPath();
			}
			return GetDefaultWorkingCopyPath(DefPackagesWorkingCopyPathConnectionStringName, workspaceName);
		}

		/// <summary>
		/// Returns source control auth path.
		/// </summary>
		/// <param name="workspaceName">Workspace name.</param>
		/// <returns>Source control auth path.</returns>
		public virtual string GetSourceControlAuthPath(string workspaceName) {
			return GetDefaultWorkingCopyPath(SourceControlAuthPathConnectionStringName, workspaceName);
		}

		/// <summary>
		/// Checks design mode by configuration file.
		/// </summary>
		/// <returns>True if design mode is enabled.</returns>
		public bool GetIsFileDesignModeEnabled() {
			return FileDesignModeSettings != null && FileDesignModeSettings.Enabled;
		}

		#endregion
	}
}
