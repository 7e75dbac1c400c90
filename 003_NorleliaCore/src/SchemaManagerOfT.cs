namespace Norlelia.Core
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	#endregion

	#region Class: SchemaManager<TSchema>

	/// <summary>
	/// Base manager of the schemas of one kind in a workspace. Its items are the rows of the table SysSchema of the
	/// packages of the workspace whose ManagerName is the name of the manager; the schema of an item is read from the
	/// meta data of its row when it is first asked for, and written back there when it is saved. Schemas under
	/// design are kept apart, per user, in the session data.
	/// </summary>
	/// <typeparam name="TSchema">Type of the schemas of the manager.</typeparam>
	public abstract class SchemaManager<TSchema> : ISchemaManager, IManager<ISchemaManagerItem<TSchema>, TSchema>
		where TSchema : Schema, ISchemaManagerSchema<TSchema>
	{

		#region Constants: Private

		private const string DesignItemsSessionKeyTemplate = "{0}_{1}_DesignItems";

		#endregion

		#region Fields: Private

		private readonly object _itemsLock = new object();
		private readonly SchemaManagerItemCollection<TSchema> _items;
		private readonly List<ISchemaManagerItem<TSchema>> _allItems = new List<ISchemaManagerItem<TSchema>>();
		private readonly List<string> _compileDependencies = new List<string>();
		private TSchema _defSchema;
		private ISysUserPropertyHelper _sysUserPropertyHelper;

		#endregion

		#region Constructors: Protected

		protected SchemaManager() {
			_items = new SchemaManagerItemCollection<TSchema>(this);
			_items.ItemAdding += (sender, e) => ItemAdding?.Invoke(this, e);
			_items.ItemAdded += (sender, e) => ItemAdded?.Invoke(this, e);
			_items.ItemRemoving += (sender, e) => ItemRemoving?.Invoke(this, e);
			_items.ItemRemoved += (sender, e) => ItemRemoved?.Invoke(this, e);
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Short name of the kind of the items, e.g. "Entity" for the EntitySchemaManager.
		/// </summary>
		protected virtual string ItemTypeName {
			get {
				string typeName = GetType().Name;
				return typeName.EndsWith("SchemaManager", StringComparison.Ordinal)
					? typeName.Substring(0, typeName.Length - "SchemaManager".Length)
					: typeName;
			}
		}

		/// <summary>
		/// Whether user properties of the items are read from SysSchemaUserProperty.
		/// </summary>
		protected virtual bool CanUseUserProperties {
			get {
				return false;
			}
		}

		/// <summary>
		/// Items of the manager: one a schema, the one of the package that stands last in the workspace.
		/// </summary>
		protected SchemaManagerItemCollection<TSchema> Items {
			get {
				EnsureItemsInitialized();
				return _items;
			}
		}

		/// <summary>
		/// Prefix of the keys of the schema properties in a difference package.
		/// </summary>
		protected internal virtual string DifferencePackagePrefix {
			get {
				return string.Empty;
			}
		}

		#endregion

		#region Properties: Public

		public string Name { get; set; }

		public ManagerProvider Provider { get; set; }

		/// <summary>
		/// Provider of the schema managers of the workspace that created the manager.
		/// </summary>
		public SchemaManagerProvider SchemaManagerProvider { get; private set; }

		/// <summary>
		/// Workspace of the manager.
		/// </summary>
		public SysWorkspace Workspace {
			get {
				return SchemaManagerProvider?.Workspace;
			}
		}

		public AppConnection AppConnection {
			get {
				return SchemaManagerProvider?.AppConnection;
			}
		}

		/// <summary>
		/// System user connection of the application.
		/// </summary>
		public UserConnection SystemUserConnection {
			get {
				return AppConnection?.SystemUserConnection;
			}
		}

		/// <summary>
		/// Namespace of the classes generated for the schemas.
		/// </summary>
		public string Namespace { get; set; }

		public int ItemCount {
			get {
				return Items.Count;
			}
		}

		public string ItemName {
			get {
				return ItemTypeName;
			}
		}

		public virtual string ItemCaption {
			get {
				return ItemTypeName;
			}
		}

		public virtual string ResourceManagerName {
			get {
				return "Norlelia.Core";
			}
		}

		public IEnumerable<string> CompileDependencies {
			get {
				return _compileDependencies;
			}
		}

		/// <summary>
		/// Whether the items were read from the database.
		/// </summary>
		public bool IsItemsInitialized { get; set; }

		/// <summary>
		/// Items of all the packages of the workspace, several a schema where packages replace one another's.
		/// </summary>
		public List<ISchemaManagerItem<TSchema>> AllItems {
			get {
				EnsureItemsInitialized();
				return _allItems;
			}
		}

		/// <summary>
		/// Assembly of the workspace, where the classes of the schemas are compiled.
		/// </summary>
		public Assembly Assembly {
			get {
				return Workspace?.WorkspaceAssembly;
			}
		}

		/// <summary>
		/// Whether the assembly of the workspace is loaded already.
		/// </summary>
		public bool IsAssemblyInitialized {
			get {
				return Workspace != null && Workspace.IsWorkspaceAssemblyInitialized;
			}
		}

		/// <summary>
		/// The schema that new schemas of the manager inherit when no parent is given.
		/// </summary>
		public TSchema DefSchema {
			get {
				return _defSchema ?? (_defSchema = InitializeDefSchema());
			}
		}

		/// <summary>
		/// Manager of the process schemas of the same workspace.
		/// </summary>
		public ProcessSchemaManager ProcessSchemaManager {
			get {
				return (ProcessSchemaManager)SchemaManagerProvider.GetManager("ProcessSchemaManager");
			}
		}

		/// <summary>
		/// Reader and writer of the user properties of the items.
		/// </summary>
		public ISysUserPropertyHelper SysUserPropertyHelper {
			get {
				return _sysUserPropertyHelper ??
					(_sysUserPropertyHelper = CoreApiContainer.Resolve<ISysUserPropertyHelper>());
			}
			set {
				_sysUserPropertyHelper = value;
			}
		}

		#endregion

		#region Events: Public

		public event EventHandler<SchemaManagerItemBeforeAddEventArgs> ItemAdding;

		public event EventHandler<SchemaManagerItemAfterAddEventArgs> ItemAdded;

		public event EventHandler<SchemaManagerItemBeforeRemoveEventArgs> ItemRemoving;

		public event EventHandler<SchemaManagerItemAfterRemoveEventArgs> ItemRemoved;

		public event EventHandler<SchemaManagerItemBeforeSaveEventArgs> ItemSaving;

		public event EventHandler<SchemaManagerItemAfterSaveEventArgs> ItemSaved;

		public event EventHandler Changed;

		#endregion

		#region Methods: Private

		private void EnsureItemsInitialized() {
			if (IsItemsInitialized) {
				return;
			}
			lock (_itemsLock) {
				if (!IsItemsInitialized) {
					IsItemsInitialized = InitializeItems();
				}
			}
		}

		private Select CreateSysSchemaSelect(UserConnection userConnection, Guid workspaceId) {
			var select = (Select)new Select(userConnection)
				.Column("SysSchema", "Id").As("Id")
				.Column("SysSchema", "UId").As("UId")
				.Column("SysSchema", "Name").As("Name")
				.Column("SysSchema", "Caption").As("Caption")
				.Column("SysSchema", "Description").As("Description")
				.Column("SysSchema", "ExtendParent").As("ExtendParent")
				.Column("SysSchema", "ModifiedOn").As("ModifiedOn")
				.Column("SysSchema", "Checksum").As("Checksum")
				.Column("ParentSchema", "UId").As("ParentUId")
				.Column("SysPackage", "UId").As("PackageUId")
				.Column("SysPackage", "Name").As("PackageName")
				.Column("SysPackage", "Position").As("PackagePosition")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.LeftOuterJoin("SysSchema").As("ParentSchema").On("ParentSchema", "Id").IsEqual("SysSchema", "ParentId");
			SelectCustomProperties(select);
			select.Where("SysSchema", "ManagerName").IsEqual(Column.Parameter(Name))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId));
			return select;
		}

		private Guid GetWorkspaceId(UserConnection userConnection) {
			SysWorkspace workspace = Workspace ?? userConnection.Workspace;
			return workspace == null ? Guid.Empty : workspace.Id;
		}

		private ISchemaManagerItem<TSchema> ReadItem(IDataReader reader) {
			ISchemaManagerItem<TSchema> item = CreateItem();
			item.Id = reader.GetColumnValue<Guid>("Id");
			item.UId = reader.GetColumnValue<Guid>("UId");
			item.RealUId = item.UId;
			item.Name = reader.GetColumnValue<string>("Name");
			item.Caption = new LocalizableString(reader.GetColumnValue<string>("Caption"));
			item.Description = new LocalizableString(reader.GetColumnValue<string>("Description"));
			item.ExtendParent = reader.GetColumnValue<bool>("ExtendParent");
			item.ParentUId = reader.GetColumnValue<Guid>("ParentUId");
			item.ModifiedOn = reader.GetColumnValue<DateTime>("ModifiedOn");
			item.Checksum = reader.GetColumnValue<string>("Checksum");
			item.PackageUId = reader.GetColumnValue<Guid>("PackageUId");
			item.PackageName = reader.GetColumnValue<string>("PackageName");
			item.PackagePosition = reader.GetColumnValue<int>("PackagePosition");
			SetCustomProperties(item, reader);
			return item;
		}

		private List<ISchemaManagerItem<TSchema>> ReadItems(UserConnection userConnection, Guid uid, Guid packageUId,
				Guid workspaceId) {
			var items = new List<ISchemaManagerItem<TSchema>>();
			Select select = CreateSysSchemaSelect(userConnection,
				workspaceId == Guid.Empty ? GetWorkspaceId(userConnection) : workspaceId);
			if (uid != Guid.Empty) {
				select.And("SysSchema", "UId").IsEqual(Column.Parameter(uid));
			}
			if (packageUId != Guid.Empty) {
				select.And("SysPackage", "UId").IsEqual(Column.Parameter(packageUId));
			}
			select.OrderBy(OrderDirectionStrict.Ascending, "SysPackage", "Position");
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						items.Add(ReadItem(reader));
					}
				}
			}
			return items;
		}

		private byte[] ReadMetaData(UserConnection userConnection, Guid schemaId) {
			var select = (Select)new Select(userConnection)
				.Column("MetaData")
				.From("SysSchema")
				.Where("Id").IsEqual(Column.Parameter(schemaId));
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					if (reader.Read() && !reader.IsDBNull(0)) {
						return (byte[])reader.GetValue(0);
					}
				}
			}
			return null;
		}

		private TSchema ReadSchema(ISchemaManagerItem<TSchema> item, UserConnection userConnection) {
			byte[] metaData = ReadMetaData(userConnection, item.Id);
			TSchema schema = CreateSchemaObject();
			if (metaData != null && metaData.Length > 0) {
				ReadMetaData(schema, metaData);
			}
			schema.Id = item.Id;
			schema.UId = item.UId;
			schema.Name = item.Name;
			if (schema.Caption == null || !schema.Caption.HasValue) {
				schema.Caption = item.Caption;
			}
			schema.ParentSchemaUId = item.ParentUId;
			schema.ExtendParent = item.ExtendParent;
			schema.PackageUId = item.PackageUId;
			LoadLocalizableValues(schema);
			return schema;
		}

		private ISchemaManagerItem<TSchema> FindMetaDataItem(Guid uid, Guid packageUId, UserConnection userConnection,
				Guid workspaceId = default(Guid)) {
			List<ISchemaManagerItem<TSchema>> items = ReadItems(userConnection ?? SystemUserConnection, uid, packageUId,
				workspaceId);
			return items.LastOrDefault();
		}

		private string GetDesignItemsKey() {
			return string.Format(DesignItemsSessionKeyTemplate, Workspace?.Id, Name);
		}

		private Dictionary<Guid, ISchemaManagerItem<TSchema>> GetDesignItems(UserConnection userConnection) {
			string key = GetDesignItemsKey();
			var designItems = userConnection.SessionData[key] as Dictionary<Guid, ISchemaManagerItem<TSchema>>;
			if (designItems == null) {
				designItems = new Dictionary<Guid, ISchemaManagerItem<TSchema>>();
				userConnection.SessionData[key] = designItems;
			}
			return designItems;
		}

		/// <summary>
		/// Writes the meta data of the schema as {"MetaData": {"Schema": {"ManagerName": ..., ...}}}, the form
		/// that <see cref="MetaDataSerializer"/> reads.
		/// </summary>
		private string WriteMetaDataText(MetaSchema schema, Newtonsoft.Json.Formatting formatting) {
			using (var textWriter = new StringWriter()) {
				var settings = new JsonDataWriterSettings {
					Formatting = formatting
				};
				using (var writer = new JsonDataWriter(settings, textWriter)) {
					writer.WriteStartObject("MetaData");
					writer.WriteStartObject("Schema");
					writer.WriteValue("ManagerName", Name, string.Empty);
					schema.WriteMetaData(writer);
					writer.WriteFinishObject();
					writer.WriteFinishObject();
				}
				return textWriter.ToString();
			}
		}

		private byte[] WriteMetaData(MetaSchema schema) {
			return Encoding.UTF8.GetBytes(WriteMetaDataText(schema, Newtonsoft.Json.Formatting.None));
		}

		private static void ReadMetaData(MetaSchema schema, byte[] metaData) {
			using (var textReader = new StreamReader(new MemoryStream(metaData), Encoding.UTF8)) {
				using (var reader = new JsonDataReader(textReader)) {
					reader.Read();
					reader.ReadInto();
					if (reader.CurrentName != "Schema") {
						return;
					}
					reader.ReadInto();
					if (reader.CurrentName == "ManagerName") {
						reader.Read();
					}
					schema.ReadMetaData(reader);
				}
			}
		}

		/// <summary>
		/// Takes the item into the manager unless the manager holds the schema from a package that stands later.
		/// </summary>
		private void AddLoadedItem(ISchemaManagerItem<TSchema> item) {
			ISchemaManagerItem<TSchema> existing = _items.FindByUId(item.UId);
			if (existing != null) {
				if (existing.PackagePosition > item.PackagePosition) {
					return;
				}
				_items.Remove(existing);
			}
			_items.Add(item);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Reads the items of the manager from the SysSchema rows of the workspace. Returns false where the
		/// workspace has no database to read (no workspace or system user yet).
		/// </summary>
		protected virtual bool InitializeItems() {
			UserConnection userConnection = SystemUserConnection;
			if (userConnection == null || Workspace == null) {
				return false;
			}
			List<ISchemaManagerItem<TSchema>> items = ReadItems(userConnection, Guid.Empty, Guid.Empty, Guid.Empty);
			lock (_itemsLock) {
				_items.Clear();
				_allItems.Clear();
				_allItems.AddRange(items);
				foreach (ISchemaManagerItem<TSchema> item in items) {
					AddLoadedItem(item);
				}
			}
			return true;
		}

		/// <summary>
		/// Creates the default schema of the manager.
		/// </summary>
		protected virtual TSchema InitializeDefSchema() {
			return (TSchema)Activator.CreateInstance(typeof(TSchema), this);
		}

		/// <summary>
		/// Creates an empty schema object of the manager with its primary information (the defaults that meta
		/// data leaves out).
		/// </summary>
		protected virtual TSchema CreateSchemaObject() {
			TSchema schema = InitializeDefSchema();
			if (!schema.IsInitialized) {
				schema.InitializePrimaryInfo();
			}
			return schema;
		}

		/// <summary>
		/// Creates an empty item of the manager.
		/// </summary>
		protected virtual ISchemaManagerItem<TSchema> CreateItem() {
			return new SchemaManagerItem<TSchema>(this) {
				Descriptor = new SchemaManagerItemDescriptor()
			};
		}

		/// <summary>
		/// Creates the schema of the item: a core schema from its class in <paramref name="assembly"/>, any other
		/// from the meta data of the item.
		/// </summary>
		protected virtual TSchema CreateSchemaInstance(ISchemaManagerItem schemaManagerItem, Assembly assembly) {
			if (schemaManagerItem.IsCoreSchema && assembly != null) {
				Type schemaType = assembly.GetType(schemaManagerItem.TypeName, true);
				var schema = (TSchema)Activator.CreateInstance(schemaType, this);
				schema.ManagerItem = schemaManagerItem;
				return schema;
			}
			TSchema instance = CreateRuntimeSchemaFromMetaData(schemaManagerItem.UId, SystemUserConnection);
			if (instance != null) {
				instance.ManagerItem = schemaManagerItem;
			}
			return instance;
		}

		/// <summary>
		/// Creates the schema of the item and keeps it in the item.
		/// </summary>
		protected virtual TSchema InitializeInstance(ISchemaManagerItem<TSchema> item) {
			item.Instance = (TSchema)InitializeSchema(item, item.IsCoreSchema ? item.Assembly : Assembly);
			return item.Instance;
		}

		/// <summary>
		/// Loads the localizable values of the schema.
		/// </summary>
		protected virtual void LoadLocalizableValues(TSchema schema) {
			schema.InitializeLocalizableValues(ResourceManagerName);
		}

		/// <summary>
		/// Returns the prefix of the name of the generated file of the schema.
		/// </summary>
		protected virtual string GetGeneratedItemPrefix(string name) {
			return name;
		}

		/// <summary>
		/// Adds the columns of the manager's own SysSchema properties to <paramref name="select"/>.
		/// </summary>
		protected virtual void SelectCustomProperties(Select select) {
		}

		/// <summary>
		/// Reads the manager's own SysSchema properties of the item.
		/// </summary>
		protected virtual void SetCustomProperties(ISchemaManagerItem<TSchema> item, IDataReader dr) {
		}

		/// <summary>
		/// Copies the manager's own properties of the schema to the item.
		/// </summary>
		protected virtual void SetCustomProperties(ISchemaManagerItem<TSchema> item, TSchema instance) {
		}

		/// <summary>
		/// Copies the manager's own properties of the schema to its SysSchema row.
		/// </summary>
		protected virtual void SetCustomProperties(SysSchema schema, TSchema instance) {
		}

		/// <summary>
		/// Makes the source code entities of the schema.
		/// </summary>
		protected virtual EntityCollection GetSchemaSources(TSchema schema, Guid schemaId,
				UserConnection userConnection) {
			SchemaCodeGenerator<TSchema> generator = GetGenerator(userConnection);
			if (generator == null) {
				return SchemaCodeGenerator<TSchema>.CreateSourcesEntityCollection(userConnection);
			}
			SchemaCodeGeneratorResource<TSchema> resource = GetSchemaCodeGeneratorResource(schema, schemaId);
			return generator.GenerateSources(resource);
		}

		/// <summary>
		/// Makes the source code of the schema; true when it was made.
		/// </summary>
		protected virtual bool GenerateSchemaSources(TSchema schema, Guid schemaId, UserConnection userConnection) {
			EntityCollection sources = GetSchemaSources(schema, schemaId, userConnection);
			return sources == null || SaveSchemaSources(sources);
		}

		/// <summary>
		/// Brings the properties of a difference package of the schema in line.
		/// </summary>
		protected internal virtual void ActualizeSchemaDifferencePackage(JsonDataDifferencePackage differencePackage) {
		}

		/// <summary>
		/// Checks that the user may change the schemas of the manager.
		/// </summary>
		protected internal virtual bool CheckOperationUserRights(UserConnection userConnection) {
			return true;
		}

		protected virtual void OnItemSaving(SchemaManagerItemBeforeSaveEventArgs e) {
			ItemSaving?.Invoke(this, e);
		}

		protected virtual void OnItemSaved(SchemaManagerItemAfterSaveEventArgs e) {
			ItemSaved?.Invoke(this, e);
		}

		protected virtual void OnChanged() {
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Writes the schema of the design item into its SysSchema row of package <paramref name="packageUId"/>
		/// (a new row where the package has none) and takes the item into the manager.
		/// </summary>
		protected virtual bool InternalSaveSchema(ISchemaManagerItem<TSchema> designItem, Guid packageUId,
				bool removeDesignItem, UserConnection userConnection, bool generateBundles,
				bool validateNamePrefixes = true, bool lockSchemaInSourceControlStorage = false) {
			CheckOperationUserRights(userConnection);
			var savingArgs = new SchemaManagerItemBeforeSaveEventArgs(designItem);
			OnItemSaving(savingArgs);
			if (savingArgs.IsCanceled) {
				return false;
			}
			TSchema instance = designItem.Instance;
			if (!string.IsNullOrEmpty(instance.Name)) {
				designItem.Name = instance.Name;
			}
			if (instance.Caption != null) {
				designItem.Caption = instance.Caption;
			}
			if (instance.Description != null) {
				designItem.Description = instance.Description;
			}
			designItem.ParentUId = instance.ParentSchemaUId;
			designItem.ExtendParent = designItem.ExtendParent || instance.ExtendParent;
			SetCustomProperties(designItem, instance);
			Guid packageId = Guid.Empty;
			var packageSelect = (Select)new Select(userConnection)
				.Column("Id").Column("Name").Column("Position")
				.From("SysPackage")
				.Where("UId").IsEqual(Column.Parameter(packageUId))
				.And("SysWorkspaceId").IsEqual(Column.Parameter(GetWorkspaceId(userConnection)));
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = packageSelect.ExecuteReader(dbExecutor)) {
					if (reader.Read()) {
						packageId = reader.GetColumnValue<Guid>("Id");
						designItem.PackageName = reader.GetColumnValue<string>("Name");
						designItem.PackagePosition = reader.GetColumnValue<int>("Position");
					}
				}
			}
			if (packageId == Guid.Empty) {
				throw new ItemNotFoundException(packageUId.ToString());
			}
			Guid schemaId = new Select(userConnection)
				.Column("Id")
				.From("SysSchema")
				.Where("UId").IsEqual(Column.Parameter(designItem.UId))
				.And("SysPackageId").IsEqual(Column.Parameter(packageId))
				.ExecuteScalar<Guid>();
			Guid parentId = Guid.Empty;
			if (designItem.ParentUId != Guid.Empty) {
				ISchemaManagerItem<TSchema> parentItem = FindItemByUId(designItem.ParentUId);
				parentId = parentItem?.Id ?? Guid.Empty;
			}
			bool isNew = schemaId == Guid.Empty;
			byte[] metaData = WriteMetaData(instance);
			string checksum = FileUtilities.GetMD5Hash(metaData);
			DateTime modifiedOn = DateTime.UtcNow;
			string caption = designItem.Caption?.Value ?? string.Empty;
			string description = designItem.Description?.Value ?? string.Empty;
			if (isNew) {
				schemaId = Guid.NewGuid();
				new Insert(userConnection).Into("SysSchema")
					.Set("Id", Column.Parameter(schemaId))
					.Set("UId", Column.Parameter(designItem.UId))
					.Set("Name", Column.Parameter(designItem.Name))
					.Set("Caption", Column.Parameter(caption))
					.Set("Description", Column.Parameter(description))
					.Set("ManagerName", Column.Parameter(Name))
					.Set("SysPackageId", Column.Parameter(packageId))
					.Set("ParentId", Column.Parameter(parentId == Guid.Empty ? null : parentId,
						"Guid"))
					.Set("ExtendParent", Column.Parameter(designItem.ExtendParent))
					.Set("IncludeDependenciesSource", Column.Parameter(designItem.IncludeDependenciesSource))
					.Set("MetaData", Column.Parameter(metaData, "Binary"))
					.Set("Checksum", Column.Parameter(checksum))
					.Set("CreatedOn", Column.Parameter(modifiedOn))
					.Set("ModifiedOn", Column.Parameter(modifiedOn))
					.Execute();
			} else {
				new Update(userConnection, "SysSchema")
					.Set("Name", Column.Parameter(designItem.Name))
					.Set("Caption", Column.Parameter(caption))
					.Set("Description", Column.Parameter(description))
					.Set("ParentId", Column.Parameter(parentId == Guid.Empty ? null : parentId,
						"Guid"))
					.Set("ExtendParent", Column.Parameter(designItem.ExtendParent))
					.Set("IncludeDependenciesSource", Column.Parameter(designItem.IncludeDependenciesSource))
					.Set("MetaData", Column.Parameter(metaData, "Binary"))
					.Set("Checksum", Column.Parameter(checksum))
					.Set("ModifiedOn", Column.Parameter(modifiedOn))
					.Where("Id").IsEqual(Column.Parameter(schemaId))
					.Execute();
			}
			designItem.Id = schemaId;
			instance.Id = schemaId;
			designItem.PackageUId = packageUId;
			designItem.ModifiedOn = modifiedOn;
			designItem.Checksum = checksum;
			if (IsItemsInitialized) {
				lock (_itemsLock) {
					_allItems.RemoveAll(item => item.Id == schemaId);
					_allItems.Add(designItem);
					AddLoadedItem(designItem);
				}
			}
			if (removeDesignItem) {
				RemoveDesignedItemFromSessionData(userConnection, designItem.UId);
			}
			OnItemSaved(new SchemaManagerItemAfterSaveEventArgs(designItem, isNew, userConnection));
			OnChanged();
			return true;
		}

		#endregion

		#region Methods: Internal

		internal TSchema InternalInitializeInstance(ISchemaManagerItem<TSchema> item) {
			return InitializeInstance(item);
		}

		internal void RemoveSchemaFromMetaDataCache(ISchemaManagerItem<TSchema> item) {
			lock (_itemsLock) {
				foreach (ISchemaManagerItem<TSchema> packageItem in _allItems.Where(i => i.UId == item.UId)) {
					if (!ReferenceEquals(packageItem, item)) {
						packageItem.DropInstance();
					}
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Clears the items so that the next lookup reads them again.
		/// </summary>
		public virtual void ClearItems(object sender, EventArgs e) {
			Clear();
		}

		public virtual void Initialize(SchemaManagerProvider provider,
				SchemaManagerProviderConfigurationElement configuration) {
			SchemaManagerProvider = provider;
			Name = configuration?.Name ?? GetType().Name;
			_compileDependencies.Clear();
			string compileDependencies = configuration?.CompileDependencies;
			if (!string.IsNullOrEmpty(compileDependencies)) {
				_compileDependencies.AddRange(compileDependencies.Split(new[] { ',', ';' },
					StringSplitOptions.RemoveEmptyEntries).Select(name => name.Trim()));
			}
		}

		public virtual void Initialize(ManagerProvider provider, ManagerProviderConfigurationElement configuration) {
			Provider = provider;
			if (configuration != null) {
				Name = configuration.Name;
			}
		}

		public virtual void RefreshItems() {
			Clear();
			EnsureItemsInitialized();
			OnChanged();
		}

		public virtual void Clear() {
			lock (_itemsLock) {
				_items.Clear();
				_allItems.Clear();
				_defSchema = null;
				IsItemsInitialized = false;
			}
		}

		/// <summary>
		/// Adds the item to the manager.
		/// </summary>
		public virtual void Add(ISchemaManagerItem<TSchema> item) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			lock (_itemsLock) {
				_items.Check(item);
				_items.Add(item);
				_allItems.Add(item);
			}
		}

		public virtual IEnumerable<ISchemaManagerItem<TSchema>> GetItems() {
			return Items.ToList();
		}

		public virtual IEnumerable<ISchemaManagerItem<TSchema>> GetItems(Predicate<ISchemaManagerItem<TSchema>> match) {
			return Items.Where(item => match(item)).ToList();
		}

		public virtual ISchemaManagerItem<TSchema> FindItemByUId(Guid uid) {
			return Items.FindByUId(uid);
		}

		public virtual ISchemaManagerItem<TSchema> GetItemByUId(Guid uid) {
			return Items.GetByUId(uid);
		}

		public virtual ISchemaManagerItem<TSchema> FindItemByName(string name) {
			return Items.FindByName(name);
		}

		public virtual ISchemaManagerItem<TSchema> GetItemByName(string name) {
			return Items.GetByName(name);
		}

		public virtual ISchemaManagerItem<TSchema> FindItemByRealUId(Guid realUId) {
			return Items.FindByRealUId(realUId);
		}

		public virtual ISchemaManagerItem<TSchema> GetItemByRealUId(Guid itemUId) {
			return Items.GetByRealUId(itemUId);
		}

		/// <summary>
		/// Returns the item whose localizable caption is <paramref name="caption"/>, or null.
		/// </summary>
		/// <summary>
		/// Returns the unique identifiers of the schema <paramref name="uid"/> and of its parents, the schema
		/// first.
		/// </summary>
		public IEnumerable<Guid> GetSchemaHierarchy(Guid uid) {
			var hierarchy = new List<Guid>();
			ISchemaManagerItem<TSchema> item = FindItemByUId(uid);
			while (item != null && !hierarchy.Contains(item.UId)) {
				hierarchy.Add(item.UId);
				item = item.ParentUId == Guid.Empty ? null : FindItemByUId(item.ParentUId);
			}
			return hierarchy;
		}

		public virtual ISchemaManagerItem<TSchema> FindItemByCaption(string caption) {
			return Items.FirstOrDefault(item => item.Caption != null && item.Caption.Value == caption);
		}

		/// <summary>
		/// Returns the item of the SysSchema row <paramref name="id"/>, or null.
		/// </summary>
		public virtual ISchemaManagerItem<TSchema> FindItemById(Guid id) {
			return AllItems.FirstOrDefault(item => item.Id == id);
		}

		/// <summary>
		/// Returns the item of the SysSchema row <paramref name="id"/>.
		/// </summary>
		/// <exception cref="ItemNotFoundException">No item has the id.</exception>
		public virtual ISchemaManagerItem<TSchema> GetItemById(Guid id) {
			ISchemaManagerItem<TSchema> item = FindItemById(id);
			if (item == null) {
				throw new ItemNotFoundException(id.ToString());
			}
			return item;
		}

		public Guid GetItemIdByUId(Guid itenUId) {
			ISchemaManagerItem<TSchema> item = FindItemByUId(itenUId);
			return item == null ? Guid.Empty : item.Id;
		}

		public virtual TSchema FindInstanceByUId(Guid uid) {
			return FindItemByUId(uid)?.Instance;
		}

		public virtual TSchema GetInstanceByUId(Guid uid) {
			return GetItemByUId(uid).Instance;
		}

		public virtual TSchema FindInstanceByName(string name) {
			return FindItemByName(name)?.Instance;
		}

		public virtual TSchema GetInstanceByName(string name) {
			return GetItemByName(name).Instance;
		}

		public virtual IManagerItemInstance InitializeSchema(ISchemaManagerItem schemaManagerItem, Assembly assembly) {
			return CreateSchemaInstance(schemaManagerItem, assembly);
		}

		/// <summary>
		/// Creates the schema of the item; null where it cannot be created.
		/// </summary>
		public virtual IManagerItemInstance InitializeSafeSchema(ISchemaManagerItem schemaManagerItem,
				Assembly assembly) {
			try {
				return InitializeSchema(schemaManagerItem, assembly);
			} catch (ItemNotFoundException) {
				return null;
			}
		}

		public bool InitializeItem(Guid itemUId) {
			ISchemaManagerItem<TSchema> item = FindItemByUId(itemUId);
			if (item == null) {
				return false;
			}
			item.DropInstance();
			return item.Instance != null;
		}

		#region Meta data

		/// <summary>
		/// Reads the schema <paramref name="uid"/> from its meta data, from the package that stands last.
		/// </summary>
		public virtual TSchema CreateRuntimeSchemaFromMetaData(Guid uid, UserConnection userConnection) {
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(uid, Guid.Empty, userConnection);
			if (item == null) {
				return null;
			}
			return ReadSchema(item, userConnection ?? SystemUserConnection);
		}

		public virtual TSchema FindInstanceFromMetaData(Guid uid) {
			return CreateRuntimeSchemaFromMetaData(uid, SystemUserConnection);
		}

		public virtual TSchema FindInstanceFromMetaData(Guid uid, Guid packageUId) {
			return FindInstanceFromMetaDataByPackageUId(uid, packageUId, SystemUserConnection);
		}

		/// <summary>
		/// Reads the schema <paramref name="uid"/> of workspace <paramref name="workspaceId"/> (the workspace of
		/// the manager when null), as package <paramref name="packageUId"/> holds it where one is given.
		/// </summary>
		public virtual TSchema FindInstanceFromMetaData(Guid uid, Guid packageUId, Guid? workspaceId) {
			UserConnection userConnection = SystemUserConnection;
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(uid, packageUId, userConnection,
				workspaceId ?? Guid.Empty);
			return item == null ? null : ReadSchema(item, userConnection);
		}

		/// <summary>
		/// Reads the schema <paramref name="uid"/> as package <paramref name="packageUId"/> holds it; null where
		/// the package has no row of it.
		/// </summary>
		public virtual TSchema FindInstanceFromMetaDataByPackageUId(Guid uid, Guid packageUId,
				UserConnection userConnection) {
			userConnection = userConnection ?? SystemUserConnection;
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(uid, packageUId, userConnection);
			return item == null ? null : ReadSchema(item, userConnection);
		}

		/// <exception cref="ItemNotFoundException">The schema has no meta data.</exception>
		public virtual TSchema GetInstanceFromMetaData(Guid uid) {
			TSchema schema = FindInstanceFromMetaData(uid);
			if (schema == null) {
				throw new ItemNotFoundException(uid.ToString());
			}
			return schema;
		}

		/// <exception cref="ItemNotFoundException">The schema has no meta data.</exception>
		public virtual TSchema GetInstanceFromMetaData(Guid uid, UserConnection userConnection, Guid packageUId,
				Guid extendedSchemaUId = default(Guid)) {
			TSchema schema = packageUId == Guid.Empty
				? CreateRuntimeSchemaFromMetaData(uid, userConnection)
				: FindInstanceFromMetaDataByPackageUId(uid, packageUId, userConnection)
					?? CreateRuntimeSchemaFromMetaData(uid, userConnection);
			if (schema == null) {
				throw new ItemNotFoundException(uid.ToString());
			}
			return schema;
		}

		public ISchemaManagerItem<TSchema> GetItemFromMetaData(Guid sysSchemaUId, UserConnection userConnection) {
			return GetItemFromMetaData(sysSchemaUId, Guid.Empty, userConnection);
		}

		ISchemaManagerItem ISchemaManager.GetItemFromMetaData(Guid sysSchemaUId, UserConnection userConnection) {
			return GetItemFromMetaData(sysSchemaUId, userConnection);
		}

		ISchemaManagerItem ISchemaManager.GetItemFromMetaData(Guid sysSchemaUId, Guid sysPackageUId,
				UserConnection userConnection) {
			return GetItemFromMetaData(sysSchemaUId, sysPackageUId, userConnection);
		}

		/// <exception cref="ItemNotFoundException">The schema has no meta data.</exception>
		public ISchemaManagerItem<TSchema> GetItemFromMetaData(Guid sysSchemaUId, Guid sysPackageUId,
				UserConnection userConnection) {
			userConnection = userConnection ?? SystemUserConnection;
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(sysSchemaUId, sysPackageUId, userConnection);
			if (item == null) {
				throw new ItemNotFoundException(sysSchemaUId.ToString());
			}
			item.Instance = ReadSchema(item, userConnection);
			return item;
		}

		/// <summary>
		/// Reads the schema as package <paramref name="sysPackageId"/> (SysPackage.Id) holds it; a schema without
		/// meta data there throws <see cref="ItemNotFoundException"/> when <paramref name="throwIfNotFound"/> is set,
		/// otherwise gives null.
		/// </summary>
		public ISchemaManagerItem<TSchema> GetItemFromMetaData(Guid sysSchemaUId, UserConnection userConnection,
				bool throwIfNotFound, Guid sysPackageId) {
			userConnection = userConnection ?? SystemUserConnection;
			Guid sysPackageUId = sysPackageId == Guid.Empty
				? Guid.Empty
				: Packages.WorkspaceUtilities.GetPackageUIdById(sysPackageId, userConnection);
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(sysSchemaUId, sysPackageUId, userConnection);
			if (item == null) {
				if (throwIfNotFound) {
					throw new ItemNotFoundException(sysSchemaUId.ToString());
				}
				return null;
			}
			item.Instance = ReadSchema(item, userConnection);
			return item;
		}

		public Stream GetSchemaMetaData(Guid schemaUId, UserConnection userConnection) {
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(schemaUId, Guid.Empty, userConnection);
			byte[] metaData = item == null ? null : ReadMetaData(userConnection, item.Id);
			return new MemoryStream(metaData ?? new byte[0]);
		}

		public Stream GetReadableSchemaMetaData(Guid schemaId, UserConnection userConnection) {
			ISchemaManagerItem<TSchema> item = GetItemById(schemaId);
			return GetReadableSchemaMetaData(item.Instance, userConnection);
		}

		public Stream GetReadableSchemaMetaData(MetaSchema schema, UserConnection userConnection) {
			return GetReadableSchemaMetaData(schema, userConnection, false);
		}

		public Stream GetReadableSchemaMetaData(MetaSchema schema, UserConnection userConnection,
				bool toLowerCamelCase) {
			string text = GetReadableSchemaMetaDataText(schema, userConnection, toLowerCamelCase, true);
			return new MemoryStream(Encoding.UTF8.GetBytes(text));
		}

		public string GetReadableSchemaMetaDataText(MetaSchema schema, UserConnection userConnection,
				bool toLowerCamelCase, bool formatJson) {
			return WriteMetaDataText(schema,
				formatJson ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		}

		public void SaveSchemaMetaData(ISchemaManagerItem schemaManagerItem, Guid schemaId,
				UserConnection userConnection) {
			byte[] metaData = WriteMetaData((MetaSchema)schemaManagerItem.Instance);
			new Update(userConnection, "SysSchema")
				.Set("MetaData", Column.Parameter(metaData, "Binary"))
				.Set("Checksum", Column.Parameter(FileUtilities.GetMD5Hash(metaData)))
				.Where("Id").IsEqual(Column.Parameter(schemaId))
				.Execute();
		}

		public virtual IMetaDataSerializer GetMetaDataSerializer(UserConnection userConnection) {
			return null;
		}

		#endregion

		#region Creating and saving

		public ISchemaManagerItem AddSchema(Guid uid, string name, LocalizableString caption,
				LocalizableString description, Guid parentUId) {
			ISchemaManagerItem<TSchema> item = CreateItem();
			item.UId = uid;
			item.RealUId = uid;
			item.Name = name;
			item.Caption = caption;
			item.Description = description;
			item.ParentUId = parentUId;
			Add(item);
			OnChanged();
			return item;
		}

		public virtual ISchemaManagerItem CreateSchema(string name, ISchemaManagerItem baseSchema,
				UserConnection userConnection, bool fromMetaData) {
			return CreateSchema(name, baseSchema, userConnection, Guid.NewGuid(), !fromMetaData);
		}

		/// <summary>
		/// Creates a new schema that inherits <paramref name="baseSchema"/> (the default schema when null);
		/// where <paramref name="addToDesignItems"/> it is kept as a design item of the user.
		/// </summary>
		public virtual ISchemaManagerItem CreateSchema(string name, ISchemaManagerItem baseSchema,
				UserConnection userConnection, Guid uid, bool addToDesignItems) {
			ISchemaManagerItem<TSchema> item = CreateItem();
			TSchema schema = CreateSchemaObject();
			schema.UId = uid;
			// The content of the schema is saved against the schema of its real UId (ItemDescriptor.GetFromSchema).
			schema.RealUId = uid;
			schema.Name = name;
			if (baseSchema != null) {
				schema.ParentSchemaUId = baseSchema.UId;
				schema.ParentSchema = (TSchema)baseSchema.Instance;
			}
			item.UId = uid;
			item.RealUId = uid;
			item.Name = name;
			item.ParentUId = schema.ParentSchemaUId;
			item.UserConnection = userConnection;
			item.Instance = schema;
			schema.ManagerItem = item;
			if (addToDesignItems && userConnection != null) {
				GetDesignItems(userConnection)[uid] = item;
			}
			return item;
		}

		public virtual ISchemaManagerItem<TSchema> CreateDesignSchema(UserConnection userConnection,
				Guid parentSchemaUId, Guid packageUId, bool extendParent) {
			ISchemaManagerItem parentItem = parentSchemaUId == Guid.Empty ? null : FindItemByUId(parentSchemaUId);
			Guid uid = extendParent && parentItem != null ? parentItem.UId : Guid.NewGuid();
			string name = extendParent && parentItem != null ? parentItem.Name : GenerateItemUniqueName(ItemTypeName);
			var item = (ISchemaManagerItem<TSchema>)CreateSchema(name, parentItem, userConnection, uid, true);
			item.ExtendParent = extendParent;
			item.PackageUId = packageUId;
			item.Instance.ExtendParent = extendParent;
			item.Instance.PackageUId = packageUId;
			return item;
		}

		ISchemaManagerItem ISchemaManager.CreateDesignSchema(UserConnection userConnection, Guid parentSchemaUId,
				Guid packageUId, bool extendParent) {
			return CreateDesignSchema(userConnection, parentSchemaUId, packageUId, extendParent);
		}

		public virtual bool SaveSchema(ISchemaManagerItem<TSchema> item, UserConnection userConnection,
				bool removeDesignItem, bool generateBundles) {
			Guid packageUId = item.PackageUId != Guid.Empty ? item.PackageUId : item.Instance.PackageUId;
			return InternalSaveSchema(item, packageUId, removeDesignItem, userConnection, generateBundles);
		}

		/// <summary>
		/// Saves the design item <paramref name="itemUId"/> of the user.
		/// </summary>
		public virtual bool SaveSchema(Guid itemUId, bool removeDesignItem, UserConnection userConnection,
				bool generateBundles, bool validateNamePrefixes) {
			var item = (ISchemaManagerItem<TSchema>)GetDesignItem(userConnection, itemUId);
			Guid packageUId = item.PackageUId != Guid.Empty ? item.PackageUId : item.Instance.PackageUId;
			return InternalSaveSchema(item, packageUId, removeDesignItem, userConnection, generateBundles,
				validateNamePrefixes);
		}

		public Guid RemoveSchema(Guid uid, UserConnection userConnetion) {
			ISchemaManagerItem<TSchema> item = GetItemByUId(uid);
			RemoveItemByUId(uid, userConnetion);
			return item.Id;
		}

		/// <summary>
		/// Deletes the SysSchema rows of the schema and takes its items out of the manager.
		/// </summary>
		public void RemoveItemByUId(Guid uid, UserConnection userConnection) {
			CheckOperationUserRights(userConnection);
			List<Guid> ids = AllItems.Where(item => item.UId == uid).Select(item => item.Id).ToList();
			foreach (Guid id in ids) {
				new Delete(userConnection).From("SysSchema").Where("Id").IsEqual(Column.Parameter(id)).Execute();
			}
			lock (_itemsLock) {
				_allItems.RemoveAll(item => item.UId == uid);
				if (_items.FindByUId(uid) != null) {
					_items.RemoveItemByUId(uid);
				}
			}
			RemoveDesignedItemFromSessionData(userConnection, uid);
			OnChanged();
		}

		public virtual void ActualizeItemDescriptor(ISchemaManagerItem item) {
		}

		public void FillSourceCollection(Collection<ISchemaManagerItem> compileCollection, Guid uid) {
			foreach (ISchemaManagerItem<TSchema> item in Items) {
				if (item.UId != uid) {
					compileCollection.Add(item);
				}
			}
		}

		public Guid GetDefSchemaUId() {
			return DefSchema.UId;
		}

		public string GenerateItemUniqueName(string prefix) {
			int index = 1;
			string name;
			do {
				name = prefix + index++;
			} while (FindItemByName(name) != null);
			return name;
		}

		public string GenerateItemUniqueCaption(string prefix) {
			int index = 1;
			string caption;
			do {
				caption = prefix + " " + index++;
			} while (FindItemByCaption(caption) != null);
			return caption;
		}

		public virtual SchemaCodeGenerator<TSchema> GetGenerator(UserConnection userConnection) {
			return null;
		}

		public virtual ProcessSchemaGenerator GetProcessSchemaGenerator(UserConnection userConnection) {
			return new ProcessSchemaGenerator(userConnection, ProcessSchemaManager.Namespace);
		}

		/// <summary>
		/// Saves the source code entities of the schemas.
		/// </summary>
		public bool SaveSchemaSources(EntityCollection sources) {
			foreach (Entity source in sources) {
				source.Save();
			}
			return true;
		}

		public EntityCollection GetSchemaSources(Guid uid, Guid schemaInSolutionUId, UserConnection userConnection,
				out string errorMessage) {
			errorMessage = string.Empty;
			ISchemaManagerItem<TSchema> item = FindItemByUId(uid);
			if (item == null) {
				errorMessage = uid.ToString();
				return null;
			}
			return GetSchemaSources(item.Instance, item.Id, userConnection);
		}

		/// <summary>
		/// Returns what the code generator needs to write the class of the schema of the SysSchema row
		/// <paramref name="schemaId"/>.
		/// </summary>
		public virtual SchemaCodeGeneratorResource<TSchema> GetSchemaCodeGeneratorResource(TSchema schema, Guid schemaId) {
			TSchema parentSchema = schema.ParentSchema ?? DefSchema;
			// The generated class derives from "{ParentFullName}Schema": the class of a core or default parent, the
			// generated class of any other.
			string parentFullName = parentSchema.IsCoreSchema || ReferenceEquals(parentSchema, DefSchema)
				? parentSchema.GetType().FullName
				: Namespace + "." + parentSchema.Name + "Schema";
			if (parentFullName.EndsWith("Schema", StringComparison.Ordinal)) {
				parentFullName = parentFullName.Substring(0, parentFullName.Length - "Schema".Length);
			}
			var resource = new SchemaCodeGeneratorResource<TSchema> {
				Item = schema,
				Name = schema.Name,
				SchemaId = schemaId,
				ParentName = parentSchema.Name,
				ParentFullName = parentFullName
			};
			return resource;
		}

		/// <summary>
		/// Returns the generated source code of the schema <paramref name="schemaUId"/>; null where the manager
		/// generates none.
		/// </summary>
		public Stream GetSchemaSource(Guid schemaUId, UserConnection userConnection) {
			ISchemaManagerItem<TSchema> item = GetItemByUId(schemaUId);
			EntityCollection sources = GetSchemaSources(item.Instance, item.Id, userConnection);
			Entity source = sources?.FirstOrDefault();
			byte[] code = source?.GetBytesValue("Source");
			return code == null ? null : new MemoryStream(code);
		}

		public void GenerateSchemaSources(Guid sysSchemaId, ISchemaManagerItem schemaManagerItem,
				UserConnection userConnection) {
			GenerateSchemaSources((TSchema)schemaManagerItem.Instance, sysSchemaId, userConnection);
		}

		public bool TryGenerateSchemaSources(Guid sysSchemaId, ISchemaManagerItem schemaManagerItem,
				UserConnection userConnection) {
			try {
				return GenerateSchemaSources((TSchema)schemaManagerItem.Instance, sysSchemaId, userConnection);
			} catch (Exception) {
				return false;
			}
		}

		public string GetHash() {
			var data = new StringBuilder();
			foreach (ISchemaManagerItem<TSchema> item in Items) {
				data.Append(item.UId).Append(item.ModifiedOn).Append(item.Checksum);
			}
			return FileUtilities.GetMD5HashFromString(data.ToString());
		}

		#endregion

		#region Design items

		/// <summary>
		/// Reads the schema from its meta data and keeps it as a design item of the user.
		/// </summary>
		public ISchemaManagerItem DesignItem(UserConnection userConnection, Guid uid) {
			ISchemaManagerItem<TSchema> item = FindMetaDataItem(uid, Guid.Empty, userConnection);
			if (item == null) {
				throw new ItemNotFoundException(uid.ToString());
			}
			item.UserConnection = userConnection;
			item.Instance = ReadSchema(item, userConnection);
			GetDesignItems(userConnection)[uid] = item;
			return item;
		}

		/// <summary>
		/// Reads the parent <paramref name="parentSchemaUId"/> of the designed schema as package
		/// <paramref name="packageUId"/> sees it and loads the localizable values of the schema again.
		/// </summary>
		public void ReInitializeDesignResources(TSchema schema, Guid parentSchemaUId, Guid packageUId,
				UserConnection userConnection) {
			if (parentSchemaUId != Guid.Empty) {
				TSchema parentSchema = FindInstanceFromMetaDataByPackageUId(parentSchemaUId, packageUId, userConnection)
					?? CreateRuntimeSchemaFromMetaData(parentSchemaUId, userConnection);
				if (parentSchema != null) {
					schema.ParentSchema = parentSchema;
				}
			}
			LoadLocalizableValues(schema);
		}

		public ISchemaManagerItem DesignItemInCustomPackage(UserConnection userConnection, Guid uid) {
			var item = (ISchemaManagerItem<TSchema>)DesignItem(userConnection, uid);
			Guid customPackageUId = SysSettings.GetValue(userConnection, "CustomPackageUId", Guid.Empty);
			if (customPackageUId != Guid.Empty) {
				item.PackageUId = customPackageUId;
				item.Instance.PackageUId = customPackageUId;
			}
			return item;
		}

		public ISchemaManagerItem DesignSchema(UserConnection userConnection, Guid realUId) {
			return FindDesignItem(userConnection, realUId);
		}

		public ISchemaManagerItem FindDesignItem(UserConnection userConnection, Guid uid) {
			ISchemaManagerItem<TSchema> item;
			if (GetDesignItems(userConnection).TryGetValue(uid, out item)) {
				return item;
			}
			return FindMetaDataItem(uid, Guid.Empty, userConnection) == null ? null : DesignItem(userConnection, uid);
		}

		/// <exception cref="ItemNotFoundException">The user designs no schema <paramref name="uid"/>.</exception>
		public ISchemaManagerItem GetDesignItem(UserConnection userConnection, Guid uid) {
			ISchemaManagerItem<TSchema> item;
			if (!GetDesignItems(userConnection).TryGetValue(uid, out item)) {
				throw new ItemNotFoundException(uid.ToString());
			}
			return item;
		}

		public TSchema FindDesignInstance(UserConnection userConnection, Guid uid) {
			return (TSchema)FindDesignItem(userConnection, uid)?.Instance;
		}

		public TSchema GetDesignInstance(UserConnection userConnection, Guid uid) {
			return (TSchema)GetDesignItem(userConnection, uid).Instance;
		}

		public void SaveDesignedItemInSessionData(UserConnection userConnection, MetaSchema designedItem,
				Guid designedItemId) {
			ISchemaManagerItem<TSchema> item;
			Dictionary<Guid, ISchemaManagerItem<TSchema>> designItems = GetDesignItems(userConnection);
			if (!designItems.TryGetValue(designedItemId, out item)) {
				item = CreateItem();
				item.UId = designedItemId;
				item.RealUId = designedItemId;
				designItems[designedItemId] = item;
			}
			var schema = (TSchema)designedItem;
			item.Instance = schema;
			item.Name = schema.Name;
			schema.ManagerItem = item;
		}

		/// <summary>
		/// Keeps the changed design item in the design items of its user.
		/// </summary>
		public void SaveDesignedItemInSessionData(ISchemaManagerItem item) {
			UserConnection userConnection = item.UserConnection ?? SystemUserConnection;
			GetDesignItems(userConnection)[item.UId] = (ISchemaManagerItem<TSchema>)item;
		}

		public void SaveDesignedItemFolderIdInSessionData(UserConnection userConnection, Guid designedItemId,
				Guid designedItemFolderId) {
			GetDesignItem(userConnection, designedItemId).FolderId = designedItemFolderId;
		}

		public void SaveDesignedItemIdInSessionData(UserConnection userConnection, Guid uid, Guid designedItemId) {
			GetDesignItem(userConnection, uid).Id = designedItemId;
		}

		public void SaveDesignedItemPackageUIdInSessionData(UserConnection userConnection, Guid uid, Guid packageId) {
			GetDesignItem(userConnection, uid).PackageUId = packageId;
		}

		/// <summary>
		/// Keeps the item as a design item of the user, in package <paramref name="packageUId"/>.
		/// </summary>
		public void SaveDesignedDataToSession(UserConnection userConnection, ISchemaManagerItem<TSchema> item,
				Guid packageUId) {
			item.PackageUId = packageUId;
			GetDesignItems(userConnection)[item.UId] = item;
		}

		/// <summary>
		/// Forgets the design item <paramref name="uid"/> of the user.
		/// </summary>
		public void RemoveDesignedItemFromSessionData(UserConnection userConnection, Guid uid) {
			if (userConnection != null) {
				GetDesignItems(userConnection).Remove(uid);
			}
		}

		#endregion

		#endregion

		#region Methods: IManager

		IManagerItem IManager.FindItemByUId(Guid uid) {
			return FindItemByUId(uid);
		}

		IManagerItem IManager.GetItemByUId(Guid uid) {
			return GetItemByUId(uid);
		}

		IManagerItem IManager.FindItemByName(string name) {
			return FindItemByName(name);
		}

		IManagerItem IManager.GetItemByName(string name) {
			return GetItemByName(name);
		}

		IManagerItem IManager.GetItemByRealUId(Guid itemUId) {
			return GetItemByRealUId(itemUId);
		}

		object IManager.FindInstanceByUId(Guid uid) {
			return FindInstanceByUId(uid);
		}

		object IManager.GetInstanceByUId(Guid uid) {
			return GetInstanceByUId(uid);
		}

		object IManager.FindInstanceByName(string name) {
			return FindInstanceByName(name);
		}

		object IManager.GetInstanceByName(string name) {
			return GetInstanceByName(name);
		}

		IEnumerable<IManagerItem> IManager.GetItems() {
			return GetItems().Cast<IManagerItem>();
		}

		IEnumerable<IManagerItem> IManager.GetItems(Predicate<IManagerItem> match) {
			return GetItems(item => match(item)).Cast<IManagerItem>();
		}

		#endregion

	}

	#endregion

}
