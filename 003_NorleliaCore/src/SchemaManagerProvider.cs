/*
 * Resolves schema managers by name and caches them per workspace and per web request.
 * `SchemaManagerProvider.Initialize` stores the configuration section and rebuilds the list of
 * manager names. `GetManager` then looks in the caches and, on a miss, creates the manager under a
 * lock. Two system manager names are built directly; every other name is looked up in the
 * section's `manager` elements and created through the DI container or by reflection. A manager's
 * `Changed` event expires its cache group and stores the manager again. The configuration classes
 * map each `manager` element to a name, a type and optional compile dependencies.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Configuration;
	using System.Reflection;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Store;
	using Norlelia.Core.Entities;
	using System.Diagnostics.CodeAnalysis;
	using ICacheStore = Store.ICacheStore;

	public class SchemaManagerProvider : ISchemaManagerProvider
	{

		#region Fields: Private

		private readonly SysWorkspace _workspace;
		/// <summary>
		/// Shared by `GetManager` and `OnSchemaManagerChanged`, so a manager is not created and
		/// re-cached at the same time.
		/// </summary>
		private readonly object _schemaManagerLockObject = new object();
		/// <summary>
		/// Filled only by `Initialize` from the configuration; `ClearCache` resets only the names
		/// listed here.
		/// </summary>
		private readonly Collection<string> _managerNames = new Collection<string>();
		private readonly AppConnection _appConnection;

		#endregion

		#region Constructors: Public

		[Obsolete("7.9.1 | Use constructor with AppConnection parameter")]
		public SchemaManagerProvider(SysWorkspace workspace) {
			_workspace = workspace;
		}

		/// <summary>
		/// `appConnection` is dereferenced at once, so it must not be null; the other constructor
		/// leaves `_appConnection` null.
		/// </summary>
		public SchemaManagerProvider(AppConnection appConnection) {
			_workspace = appConnection.Workspace;
			_appConnection = appConnection;
		}

		#endregion

		#region Properties: Private

		private ICacheStore WorkspaceCache {
			get {
				return Store.Store.Cache[CacheLevel.Workspace];
			}
		}

		#endregion

		#region Properties: Protected

		protected SchemaManagerProviderConfigurationSection Settings {
			get;
			set;
		}

		protected string ConfigurationSectionName {
			get;
			set;
		}

		#endregion

		#region Properties: Public

		public SysWorkspace Workspace {
			get {
				return _workspace;
			}
		}

		public AppConnection AppConnection {
			get {
				return _appConnection;
			}
		}

		[Obsolete("7.9.1 | This property will be deleted")]
		public UserConnection UserConnection { get; set; }

		#endregion

		#region Properties: Public

		public Collection<string> ManagerNames {
			get {
				return _managerNames;
			}
		}

		IEnumerable<string> ISchemaManagerProvider.ManagerNames {
			get {
				return _managerNames;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns null for any other name, which makes the caller fall back to the configuration;
		/// system managers get a null configuration element.
		/// </summary>
		private ISchemaManager InitializeSystemSchemaManager(string systemSchemaManagerName) {
			ISchemaManager systemSm = null;
			if (systemSchemaManagerName == "SystemEntitySchemaManager") {
				systemSm = new SystemEntitySchemaManager();
			} else if (systemSchemaManagerName == "SystemValueListSchemaManager") {
				systemSm = new SystemValueListSchemaManager();
			}
			if (systemSm != null) {
				systemSm.Initialize(this, null);
			}
			return systemSm;
		}

		/// <summary>
		/// For example, "EntitySchemaManager" yields the group
		/// "EntitySchemaManagerCachingGroupKey".
		/// </summary>
		private string GetSchemaManagerCachingGroupKey(string schemaManagerName) {
			return schemaManagerName + "CachingGroupKey";
		}

		private string GetSchemaManagerCachingKey(string schemaManagerName) {
			return schemaManagerName + "CachingKey";
		}

		private ICacheStore GetCacheStoreWithLocalCachingOnly(string cachingGroupKey) {
			return Norlelia.Core.Store.CacheStoreUtilities.WithLocalCachingOnly(WorkspaceCache, cachingGroupKey, true);
		}

		/// <summary>
		/// Expiring the whole group drops the stale entry, and the changed manager is then stored
		/// back under its key, so the next lookup returns this same instance.
		/// </summary>
		private void OnSchemaManagerChanged(object sender, EventArgs e) {
			var schemaManager = (ISchemaManager)sender;
			lock (_schemaManagerLockObject) {
				string cacheGroup = GetSchemaManagerCachingGroupKey(schemaManager.Name);
				WorkspaceCache.ExpireGroup(cacheGroup);
				ICacheStore cacheStore = GetCacheStoreWithLocalCachingOnly(cacheGroup);
				cacheStore[GetSchemaManagerCachingKey(schemaManager.Name)] = sender;
			}
		}

		/// <summary>
		/// Needs `Settings` from `Initialize`. A name that is in neither the system list nor the
		/// configuration makes the indexer return null, and reading `ManagerType` from it throws.
		/// </summary>
		private ISchemaManager InitializeSchemaManager(string managerName) {
			ISchemaManager schemaManager = InitializeSystemSchemaManager(managerName);
			if (schemaManager == null) {
				Type designerType = Settings.ManagerTypes[managerName].ManagerType;
				if (GlobalAppSettings.UseSchemaManagersDI) {
					schemaManager = (ISchemaManager)CoreApiContainer.Resolve(designerType);
				} else {
					// Looks for a public parameterless constructor; when none is found,
					// `Activator.CreateInstance` is used instead.
					ConstructorInfo ctorInfo = designerType.GetConstructor(new Type[0]);
					if (ctorInfo == null) {
						schemaManager = (ISchemaManager)Activator.CreateInstance(designerType);
					} else {
						schemaManager = (ISchemaManager)ctorInfo.Invoke(new object[0]);
					}
				}
				schemaManager.Initialize(this, Settings.ManagerTypes[managerName]);
			}
			return schemaManager;
		}

		private IDataStore GetRequestDataStore() {
			return Norlelia.Core.Store.Store.Data[Norlelia.Core.Store.DataLevel.Request];
		}

		private ICacheStore GetCacheStore(string managerName) {
			string cachingGroupKey = GetSchemaManagerCachingGroupKey(managerName);
			return GetCacheStoreWithLocalCachingOnly(cachingGroupKey);
		}

		/// <summary>
		/// The request store is used only when an HTTP context exists. A hit in the workspace cache
		/// is copied into the request store, so later lookups in the same request skip the
		/// workspace cache.
		/// </summary>
		private ISchemaManager GetCachedManager(string managerName) {
			string key = GetSchemaManagerCachingKey(managerName);
			bool isHttpContextAvailable = HttpContext.Current != null;
			IDataStore requestStore = GetRequestDataStore();
			ISchemaManager manager = null;
			if (isHttpContextAvailable) {
				manager =  requestStore[key] as ISchemaManager;
			}
			if (manager == null) {
				manager = GetCacheStore(managerName)[key] as ISchemaManager;
				if (manager != null && isHttpContextAvailable) {
					requestStore[key] = manager;
				}
			}
			return manager;
		}
		/// <summary>
		/// Writes both stores without any checks, including null values from `ClearCache`.
		/// </summary>
		private void SaveManagerInCache(string managerName, ISchemaManager manager) {
			string key = GetSchemaManagerCachingKey(managerName);
			IDataStore requestStore = GetRequestDataStore();
			GetCacheStore(managerName)[key] = manager;
			requestStore[key] = manager;
		}

		#endregion

		#region Methods: Public

		internal void ClearCache() {
			((ISchemaManagerProvider)this).ClearCache();
		}

		/// <summary>
		/// Storing null for each configured name forces the next `GetManager` call to create the
		/// manager again.
		/// </summary>
		void ISchemaManagerProvider.ClearCache() {
			ManagerNames.ForEach((managerName) => {
				SaveManagerInCache(managerName, null);
			});
		}

		/// <summary>
		/// Removes "_New" wherever it appears in the name; for example, "EntitySchemaManager_New"
		/// becomes "EntitySchemaManager".
		/// </summary>
		public virtual ISchemaManager GetManager(string managerName) {
			if (managerName.Contains("_New")) {
				managerName = managerName.Replace("_New", string.Empty);
			}
			ISchemaManager schemaManager = GetCachedManager(managerName);
			if (schemaManager != null) {
				return schemaManager;
			}
			// The cache is checked again inside the lock, so two threads that both missed the
			// first check create only one manager.
			lock (_schemaManagerLockObject) {
				schemaManager = GetCachedManager(managerName);
				if (schemaManager != null) {
					return schemaManager;
				}
				schemaManager = InitializeSchemaManager(managerName);
				// Subscribing here ties every manager created by this provider to
				// `OnSchemaManagerChanged`.
				schemaManager.Changed += OnSchemaManagerChanged;
				SaveManagerInCache(managerName, schemaManager);
			}
			return schemaManager;
		}

		/// <summary>
		/// Uses the type's simple name, so `GetManager&lt;EntitySchemaManager&gt;()` looks up
		/// "EntitySchemaManager"; the cast throws if the stored manager is not a `T`.
		/// </summary>
		public T GetManager<T>() {
			return (T)(object)GetManager(typeof(T).Name);
		}

		/// <summary>
		/// The section must be a `SchemaManagerProviderConfigurationSection`, or the cast throws.
		/// The names are rebuilt before `ClearCache`, so the clearing covers the new list.
		/// </summary>
		public void Initialize(ConfigurationSection schemaManagerProviderConfigurationSection) {
			Settings = (SchemaManagerProviderConfigurationSection)schemaManagerProviderConfigurationSection;
			_managerNames.Clear();
			foreach (SchemaManagerProviderConfigurationElement mapping in Settings.ManagerTypes) {
				_managerNames.Add(mapping.Name);
			}
			ClearCache();
		}

		/// <summary>
		/// Refreshes a manager only if it is already cached; it never creates one.
		/// </summary>
		public void RefreshManager(string managerName) {
			ISchemaManager schemaManager = GetCachedManager(managerName);
			if (schemaManager != null) {
				schemaManager.RefreshItems();
				SaveManagerInCache(managerName, schemaManager);
			}
		}
		#endregion
	}

	public class SchemaManagerProviderConfigurationSection : ConfigurationSection
	{

		#region Fields: Private

		/// <summary>
		/// The empty name together with `IsDefaultCollection` lets the `manager` elements sit
		/// directly inside the section, without a wrapping element.
		/// </summary>
		private static readonly ConfigurationProperty _managerTypesProperty = new ConfigurationProperty(string.Empty,
			typeof(SchemaManagerProviderSectionCollection), null, ConfigurationPropertyOptions.IsDefaultCollection
			| ConfigurationPropertyOptions.IsRequired);

		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();

		#endregion

		#region Properties: Protected

		protected override ConfigurationPropertyCollection Properties {
			get {
				return _properties;
			}
		}

		#endregion

		#region Properties: Public

		public SchemaManagerProviderSectionCollection ManagerTypes {
			get {
				return (SchemaManagerProviderSectionCollection)base[_managerTypesProperty];
			}
		}

		#endregion

		#region Methods: Private

		private static ConfigurationPropertyCollection InitializeProperties() {
			return new ConfigurationPropertyCollection {
				_managerTypesProperty
			};
		}

		#endregion

	}

	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface",
		Justification = "Соответствует спецификации")]
	public class SchemaManagerProviderSectionCollection : ConfigurationElementCollection
	{

		#region Properties: Protected

		/// <summary>
		/// The XML tag name of each entry in the section.
		/// </summary>
		protected override string ElementName {
			get {
				return "manager";
			}
		}

		#endregion

		#region Indexers: Public

		/// <summary>
		/// The setter first removes any element with the same name, so assigning a new element
		/// replaces the old one.
		/// </summary>
		public SchemaManagerProviderConfigurationElement this[string name] {
			get {
				return (SchemaManagerProviderConfigurationElement)BaseGet(name);
			}
			set {
				ConfigurationElement configurationElement = BaseGet(name);
				if (configurationElement != null) {
					BaseRemove(configurationElement);
				}
				BaseAdd(value);
			}
		}

		#endregion

		#region Methods: Protected

		protected override ConfigurationElement CreateNewElement() {
			return new SchemaManagerProviderConfigurationElement();
		}

		/// <summary>
		/// Elements are keyed by `Name`, so each manager name maps to one element.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element) {
			return (element as SchemaManagerProviderConfigurationElement).Name;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// `BasicMap` means the section lists elements directly, with no add, remove or clear
		/// directives.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		public SchemaManagerProviderConfigurationElement this[int index] {
			get {
				return (SchemaManagerProviderConfigurationElement)BaseGet(index);
			}
			set {
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		#endregion

	}

	public class SchemaManagerProviderConfigurationElement : ConfigurationElement
	{

		#region Properties: Public

		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			get {
				return (string)this["name"];
			}
			set {
				this["name"] = value;
			}
		}

		/// <summary>
		/// `TypeNameConverter` turns the type name written in the configuration into a `Type` for
		/// `InitializeSchemaManager`.
		/// </summary>
		[ConfigurationProperty("type", IsRequired = true)]
		[System.ComponentModel.TypeConverter(typeof(TypeNameConverter))]
		public Type ManagerType {
			get {
				return (Type)this["type"];
			}
			set {
				this["type"] = value;
			}
		}

		[ConfigurationProperty("compileDependencies", IsRequired = false)]
		public string CompileDependencies {
			get {
				return (string)this["compileDependencies"];
			}
			set {
				this["compileDependencies"] = value;
			}
		}

		#endregion

	}

}
