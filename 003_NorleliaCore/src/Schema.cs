namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Packages;

	#region Classes: SchemaLocalizablePropertyChange

	/// <summary>
	/// One pending translation change, either an edit of a localized property value or a rename of
	/// a localized resource key.
	/// </summary>
	internal class SchemaLocalizablePropertyChange
	{
		public string Culture { get; set; }

		public Guid SourceUId { get; set; }

		public string Name { get; set; }

		public string PropertyName { get; set; }

		public string ActionValue { get; set; }

		public SchemaLocalizablePropertyChangeAction Action { get; set; }
	}

	#endregion

	#region Class SchemaLocalizablePropertyChangeCollection

	/// <summary>
	/// Pending translation changes of a schema, holding at most one entry per culture, source UId
	/// and action.
	/// </summary>
	internal class SchemaLocalizablePropertyChangeCollection : Collection<SchemaLocalizablePropertyChange>
	{

		#region Methods: Public

		/// <summary>
		/// Culture is compared ordinally, so the match is case-sensitive. Returns null when nothing
		/// matches. An item with a null Culture throws here.
		/// </summary>
		public SchemaLocalizablePropertyChange Find(string culture, Guid sourceUId,
				SchemaLocalizablePropertyChangeAction action) {
			foreach (SchemaLocalizablePropertyChange item in this) {
				if (item.Culture.Equals(culture, StringComparison.Ordinal)) {
					if (item.SourceUId.Equals(sourceUId) && item.Action == action) {
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a change, or overwrites only ActionValue when an entry with the same culture,
		/// source and action already exists. The later value wins, and the name and property name
		/// of the first entry are kept.
		/// </summary>
		public void Add(string culture, Guid sourceUId, string name, string propertyName,
				SchemaLocalizablePropertyChangeAction action, string actionValue) {
			SchemaLocalizablePropertyChange change = Find(culture, sourceUId, action);
			if (change is null) {
				var localizablePropertyChange = new SchemaLocalizablePropertyChange {
					Culture = culture,
					SourceUId = sourceUId,
					Name = name,
					PropertyName = propertyName,
					ActionValue = actionValue,
					Action = action
				};
				Add(localizablePropertyChange);
				return;
			}
			change.ActionValue = actionValue;
		}

		#endregion
	}

	#endregion

	/// <summary>
	/// Designer schema.
	/// </summary>
	[MetaTypeAttribute("{3D13F030-6745-4f00-A7DB-07D3823B6A03}")]
	[DesignModePropertyAttribute(Name = "Caption", FormatType = DesignModePropertyScriptFormatType.SetMethod,
			MetaPropertyName = CaptionPropertyName, ValuesProvider = "LocalizableStringProvider",
			Editor = "xtype=localizabletextedit",
			ForeignPackageEditMode = ForeignPackageEditMode.Edit,
			IsRequired = true)]
	[DesignModePropertyAttribute(Name = "Description",
			UsageType = DesignModeUsageType.Advanced,
			MetaPropertyName = DescriptionPropertyName, ValuesProvider = "LocalizableStringProvider",
			Editor = "xtype=localizabletextedit")]
	[DesignModePropertyAttribute(Name = "Methods",
			UsageType = DesignModeUsageType.None,
			MetaPropertyName = MethodsPropertyName,
			ForeignPackageEditMode = ForeignPackageEditMode.ItemsAdd | ForeignPackageEditMode.ItemsMove)]
	[DesignModePropertyAttribute(Name = "LocalizableStrings",
			UsageType = DesignModeUsageType.None,
			MetaPropertyName = LocalizableStringsPropertyName,
			ForeignPackageEditMode = ForeignPackageEditMode.ItemsAdd | ForeignPackageEditMode.ItemsMove)]
	[DesignModePropertyAttribute(Name = "Usings",
			UsageType = DesignModeUsageType.None,
			MetaPropertyName = UsingsPropertyName,
			ForeignPackageEditMode = ForeignPackageEditMode.ItemsAdd | ForeignPackageEditMode.ItemsMove)]
	[DesignModePropertyAttribute(Name = "DenyExtending",
			MetaPropertyName = DenyExtendingPropertyName)]
	[DesignModePropertyAttribute(Name = "ExtendParent",
			MetaPropertyName = ExtendParentPropertyName,
			IsReadOnly = true)]
	[DesignModePropertyAttribute(Name = "PackageUId",
			UsageType = DesignModeUsageType.General,
			IsRequired = true,
			MetaPropertyName = PackageUIdPropertyName,
			ValuesProvider = "PackageUIdValuesProvider")]
	[DesignModePropertyAttribute(Name = "CreatedInVersion",
		MetaPropertyName = CreatedInVersionMetaPropertyName,
		IsReadOnly = true,
			UsageType = DesignModeUsageType.None)]
	[DebuggerDisplay("Name = {Name}; UId = {UId}; ExtendParent={ExtendParent}")]
	public abstract partial class Schema : MetaSchema, IManagerItemInstance, ISchema
	{

		#region Constants: Private

		// Short keys under which the properties are stored in metadata. Changing one makes stored
		// schemas unreadable for that property.
		private const string MethodsPropertyName = "B1";
		private const string LocalizableStringsPropertyName = "B2";
		private const string UsingsPropertyName = "B3";
		private const string CaptionPropertyName = "B4";
		private const string DescriptionPropertyName = "B5";
		private const string PackageUIdPropertyName = "B6";
		private const string CreatedInVersionMetaPropertyName = "B8";
		private const string DenyExtendingPropertyName = "B9";

		#endregion

		#region Constants: Internal

		// Kept internal so other code can refer to the same stored key.
		internal const string ExtendParentPropertyName = "B7";
		internal const string CreatedInVersionPropertyName = "CreatedInVersion";

		#endregion

		#region Fields: Private

		private SchemaLocalizablePropertyChangeCollection _localizablePropertyChanges;
		// Lock object that serializes initialization of the localizable strings and methods
		// collections.
		private readonly object _localizableStringsObject = new object();
		private UserConnection _systemUserConnection;
		// Empty means no creating version is known, and GetIsPrefixRequired then returns false.
		private string _createdInVersion = string.Empty;
		private readonly ISchemaManager _schemaManager;

		/// <summary>
		/// Collection schema forward references.
		/// </summary>
		private Collection<Guid> _referenceSchemaUIds;

		/// <summary>
		/// Status that the localization of the header property have been initiated.
		/// </summary>
		private bool _isCaptionInitialized;

		/// <summary>
		/// Final schema title.
		/// </summary>
		private LocalizableString _caption;

		/// <summary>
		/// Schema methods collection.
		/// </summary>
		private SchemaMethodCollection _methods;

		/// <summary>
		/// Used namespaces collection.
		/// </summary>
		private SchemaUsingCollection _usings;

		/// <summary>
		/// Schema localizable strings collection.
		/// </summary>
		private SchemaLocalizableStringCollection _localizableStrings;

		/// <summary>
		/// Schema initialization status.
		/// </summary>
		private bool _isInitialized;

		/// <summary>
		/// Status that the localization of the description property have been initiated.
		/// </summary>
		private bool _isDescriptionInitialized;

		/// <summary>
		/// Final schema description.
		/// </summary>
		private LocalizableString _description;

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="Schema"/> class.
		/// </summary>
		/// <param name="schemaManager">Manager of designer schema.</param>
		protected Schema(ISchemaManager schemaManager) {
			if (schemaManager == null) {
				throw new ArgumentNullException("schemaManager");
			}
			_schemaManager = schemaManager;
		}

		/// <summary>
		/// Initiates a new instance of the <see cref="Schema"/> class by specifying a source instance.
		/// </summary>
		/// <param name="source">Source instance.</param>
		protected Schema(Schema source) : base(source) {
			_schemaManager = source._schemaManager;
			// Copies the localizable values rather than sharing them with the source, so edits to
			// the copy do not change the source.
			Caption = new LocalizableString(source.Caption);
			Description = new LocalizableString(source.Description);
			IsInitialized = source.IsInitialized;
			PackageUId = source.PackageUId;
			ExtendParent = source.ExtendParent;
			DenyExtending = source.DenyExtending;
			// Collections are copied only when the source has items. Otherwise they stay null and
			// the getters create them lazily, which also runs the Initialize hooks. Reading
			// source.Methods and the others creates the source's own collections if they were
			// null.
			if (source.Usings.Count > 0) {
				_usings = new SchemaUsingCollection(source.Usings) { ParentMetaSchema = this };
			}
			if (source.Methods.Count > 0) {
				_methods = new SchemaMethodCollection(source.Methods) { ParentMetaSchema = this };
			}
			if (source.LocalizableStrings.Count > 0) {
				_localizableStrings = new SchemaLocalizableStringCollection(source.LocalizableStrings) {
					ParentMetaSchema = this
				};
			}
			// A copy is stamped with the running assembly version and does not keep the source's
			// CreatedInVersion.
			CreatedInVersion = AssemblyUtilities.GetExecutingAssemblyVersion().ToString();
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Workspace schema.
		/// </summary>
		protected SysWorkspace Workspace {
			get {
				return SchemaManager.AppConnection.Workspace;
			}
		}

		#endregion

		#region Properties: Internal

		// Created on first access. HandleNameChanging, SetLocalizedPropertyValue and
		// RenameLocalizedProperty fill it.
		internal SchemaLocalizablePropertyChangeCollection LocalizablePropertyChanges {
			get {
				return _localizablePropertyChanges ??
					   (_localizablePropertyChanges = new SchemaLocalizablePropertyChangeCollection());
			}
		}

		internal string OldName { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Получает является ли элемент непрерывно последовательно пронумерованным.
		/// </summary>
		/// <value>Значение.</value>
		public virtual bool ItemsSequentiallyNumbered {
			get {
				return false;
			}
		}

		/// <summary>
		/// User connection used for cached data access.
		/// </summary>
		public UserConnection SystemUserConnection {
			get {
				// Falls back to the application's system connection and caches it. The internal
				// setter can replace it.
				return _systemUserConnection ?? (_systemUserConnection = SchemaManager.AppConnection.SystemUserConnection);
			}
			internal set {
				_systemUserConnection = value;
			}
		}

		/// <summary>
		/// Manager of designer scheme items.
		/// </summary>
		public ISchemaManager SchemaManager {
			get {
				return _schemaManager;
			}
		}

		/// <summary>
		/// Получает или устанавливает значение, указывающее менеджер, который работает с экземпляром.
		/// </summary>
		/// <value>Менеджер элементов.</value>
		public IManagerItem ManagerItem { get; set; }

		/// <summary>
		/// Manager of scheme items to which the instance belongs.
		/// </summary>
		public ISchemaManagerItem SchemaManagerItem {
			get {
				return ManagerItem as ISchemaManagerItem;
			}
			set {
				ManagerItem = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating is schema core scheme.
		/// </summary>
		/// <value>Core scheme flag.</value>
		public bool IsCoreSchema { get; set; }

		/// <summary>
		/// Gets or sets a value that defines the localization collection of a resource.
		/// </summary>
		/// <value>Resource localization collection.</value>
		public IResourceManager ResourceManager { get; set; }

		/// <summary>
		/// Resource storage for schema (localization, pictures, etc.).
		/// </summary>
		public IResourceStorage Storage {
			get {
				// Core schemas have no resource storage, so their localizable values get a null
				// storage in SetResourceInfo.
				return IsCoreSchema ? null : Workspace.ResourceStorage;
			}
		}

		/// <summary>
		/// Schema real package UId.
		/// </summary>
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the schema extends its parent.
		/// </summary>
		/// <value>Flag whether the schema extends its parent.</value>
		public bool ExtendParent { get; set; }

		/// <summary>
		/// Gets the collection schema forward references.
		/// </summary>
		public Collection<Guid> ReferenceSchemaUIds {
			get {
				return _referenceSchemaUIds ?? (_referenceSchemaUIds = new Collection<Guid>());
			}
		}

		/// <summary>
		/// Gets or sets the final localization of the schema header.
		/// </summary>
		[DBMetaTypeProperty(DBMetaInfoItemType.Schema, typeof(LocalizableStringDBMetaTypeConverter))]
		[MetaTypeProperty("{C71EEECC-9C0D-4fe6-9401-44E3BBF10493}", "Norlelia.Core", "Schema.Caption")]
		public LocalizableString Caption {
			// Created lazily instead of in the constructor. The flag, not a null check, decides
			// this, so once the setter has run its result is returned even if it is null.
			get {
				if (!_isCaptionInitialized) {
					_caption = new LocalizableString();
					_isCaptionInitialized = true;
				}
				return _caption;
			}
			set {
				// Merges into the current value rather than replacing the reference, so resource
				// info already set on the caption may survive.
				_caption = LocalizableString.Merge(_caption, value);
				_isCaptionInitialized = true;
			}
		}

		/// <summary>
		/// Gets collection schema methods.
		/// </summary>
		[MetaTypeProperty("{CF300D60-27A1-4C44-BF0D-AE2C3372EF2E}")]
		public SchemaMethodCollection Methods {
			// The first access creates the collection and calls the virtual InitializeMethods, so
			// derived classes fill defaults lazily. Usings and LocalizableStrings follow the same
			// pattern.
			get {
				if (_methods == null) {
					_methods = new SchemaMethodCollection() { ParentMetaSchema = this };
					InitializeMethods();
				}
				return _methods;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the schema has methods.
		/// </summary>
		/// <value>Flag that the schema has methods.</value>
		public bool HasMethods {
			get {
				// Reads the field directly so that checking does not create the collection or run
				// InitializeMethods.
				return _methods != null && _methods.Count > 0;
			}
		}

		/// <summary>
		/// Gets a collection of namespaces used in the schema.
		/// </summary>
		[MetaTypeProperty("{CAF30A49-B813-43FD-8D7F-0C46E72FA2D3}")]
		public SchemaUsingCollection Usings {
			get {
				if (_usings == null) {
					_usings = new SchemaUsingCollection() { ParentMetaSchema = this };
					InitializeUsings();
				}
				return _usings;
			}
		}

		/// <summary>
		/// Gets collection schema localized strings.
		/// </summary>
		[MetaTypeProperty("{53B29047-2FA9-4009-BF8C-113B7EA1F2E5}")]
		public SchemaLocalizableStringCollection LocalizableStrings {
			get {
				if (_localizableStrings == null) {
					_localizableStrings = new SchemaLocalizableStringCollection() { ParentMetaSchema = this };
					InitializeLocalizableStrings();
				}
				return _localizableStrings;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the schema initialization status is completed.
		/// </summary>
		/// <value>Schema initialization status.</value>
		public bool IsInitialized {
			get {
				return _isInitialized;
			}
			protected set {
				_isInitialized = value;
			}
		}

		/// <summary>
		/// Gets or sets the flag indicating whether the schema is aggregated.
		/// </summary>
		public bool IsAggregated { get; set; }

		/// <summary>
		/// Gets or sets the final schema description.
		/// </summary>
		public LocalizableString Description {
			get {
				if (!_isDescriptionInitialized) {
					_description = new LocalizableString();
					_isDescriptionInitialized = true;
				}
				return _description;
			}
			set {
				_description = LocalizableString.Merge(_description, value);
				_isDescriptionInitialized = true;
			}
		}

		/// <summary>
		/// Providers for the component manager in the application.
		/// </summary>
		public ManagerProvider AppManagerProvider {
			get { return _schemaManager.AppConnection.AppManagerProvider; }
		}

		/// <summary>
		/// Providers for the manager of designer schemas.
		/// </summary>
		public override SchemaManagerProvider SchemaManagerProvider {
			get {
				return Workspace.SchemaManagerProvider;
			}
		}

		/// <summary>
		/// Provider for schema element name prefix.
		/// </summary>
		public string SchemaNamePrefix {
			get {
				return SystemUserConnection.SchemaNamePrefix;
			}
		}

		/// <summary>
		/// Gets or sets the version of the product for which the schema was created.
		/// </summary>
		[MetaTypeProperty("{A4E12596-007E-4B27-9460-AAB24E2D876D}", DefValue = "", IsExtraProperty = true)]
		public string CreatedInVersion {
			get { return _createdInVersion; }
			set { _createdInVersion = value; }
		}

		/// <summary>
		/// Indicates whether the diagram extension is forbidden.
		/// </summary>
		public bool DenyExtending { get; set; }

		#endregion

		#region Methods: Private

		// Returns the item's own NamePrefix plus the descriptor's default prefix, or plus the type
		// name when the descriptor has no default. For example "Usr" + "Argument" gives
		// "UsrArgument".
		private string GenerateItemNamePrefix(IMetaItem item, DesignModeClassDescriptor classDescriptor) {
			string prefix = string.IsNullOrEmpty(classDescriptor.DefNamePrefix) ? item.GetType().Name :
					 classDescriptor.DefNamePrefix;
			return item.NamePrefix + prefix;
		}

		// Overload for plain meta items. The caption is set only when the descriptor exposes a
		// "Caption" property. With prefix "UsrArgument" and index 3, the name becomes
		// "UsrArgument3".
		private void SetUniqueNameAndCaptionForItem(IMetaItem item, DesignModeClassDescriptor classDescriptor,
				int index) {
			string prefix = GenerateItemNamePrefix(item, classDescriptor);
			item.Name = prefix + index;
			DesignModePropertyDescriptor captionProperty = classDescriptor.Properties.FindByName("Caption");
			if (captionProperty == null) {
				return;
			}
			LocalizableString caption = GenerateItemCaption(classDescriptor, index);
			captionProperty.SetValue(item, caption);
		}

		// Resource keys are built under the group, for example group "G" gives "G.Caption". A null
		// or empty group gives just "Caption".
		private void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName,
				bool resetCachedValues) {
			Caption.SetResourceInfo(Storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), resetCachedValues);
			Description.SetResourceInfo(Storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Description", "."), resetCachedValues);
			lock (_localizableStringsObject) {
				// Empty collections are skipped, and methods are checked with HasMethods so that
				// methods are not created and initialized just to set up resources.
				if (LocalizableStrings.Count > 0) {
					LocalizableStrings.InitializeLocalizableValues(Storage, resourceManagerName,
						StringUtilities.ConcatIfNotEmpty(resourceGroupName, "LocalizableStrings", "."),
						resetCachedValues);
				}
				if (HasMethods) {
					Methods.InitializeLocalizableValues(Storage, resourceManagerName,
						StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Methods", "."), resetCachedValues);
				}
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Searching for a member of the diagram by the method definition.
		/// </summary>
		/// <typeparam name="T">Argument type.</typeparam>
		/// <param name="arg">Argument of a method.</param>
		/// <param name="methods">Methods collection of the diagram.</param>
		/// <returns>Diagram item.</returns>
		protected static MetaItem FindItem<T>(T arg, IEnumerable<Func<T, MetaItem>> methods) {
			// Tries the lookups in order and returns the first non-null result, or null. Because
			// the query is lazy, the lookups after the first hit are not called.
			return (from findMethod in methods select findMethod(arg)).FirstOrDefault(result => result != null);
		}

		/// <summary>
		/// Searching for a member of the diagram by the listed find methods.
		/// </summary>
		protected static MetaItem FindItem<T>(T arg, params Func<T, MetaItem>[] methods) {
			return FindItem(arg, (IEnumerable<Func<T, MetaItem>>)methods);
		}

		/// <summary>
		/// Reads schema details from reader.
		/// </summary>
		/// <param name="reader">Designer.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base reads its own keys first. Keys not listed here are ignored.
			base.ApplyMetaDataValue(reader);
			string name = reader.CurrentName;
			switch (name) {
				case MethodsPropertyName:
					// Collection values are nested, so the reader has to step into the block
					// before the collection reads it and step out afterwards. A missing ReadOut
					// leaves the reader inside the nested block.
					reader.ReadInto();
					Methods.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case LocalizableStringsPropertyName:
					reader.ReadInto();
					LocalizableStrings.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case UsingsPropertyName:
					reader.ReadInto();
					Usings.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case PackageUIdPropertyName:
					PackageUId = reader.GetGuidValue();
					break;
				case ExtendParentPropertyName:
					ExtendParent = reader.GetBoolValue();
					break;
				case CreatedInVersionMetaPropertyName:
					CreatedInVersion = reader.GetStringValue();
					break;
				case DenyExtendingPropertyName:
					DenyExtending = reader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// Method initialization.
		/// </summary>
		protected virtual void InitializeMethods() {}

		/// <summary>
		/// Localized string initialization.
		/// </summary>
		protected virtual void InitializeLocalizableStrings() {}

		/// <summary>
		/// Namespace usage initialization.
		/// </summary>
		protected virtual void InitializeUsings() {}

		/// <summary>
		/// Sets methods inheritance status.
		/// </summary>
		protected void SetMethodsDefInheritance() {}

		/// <summary>
		/// Sets inheritance status of localized strings.
		/// </summary>
		protected void SetLocalizableStringsDefInheritance() {
			// Reading LocalizableStrings here may create and initialize the collection first.
			foreach (SchemaLocalizableString localizableString in LocalizableStrings) {
				localizableString.IsInherited = true;
				localizableString.IsOverride = false;
			}
		}

		/// <summary>
		/// Generates unique prefix for provided schema element.
		/// </summary>
		/// <param name="item">Schema elements.</param>
		/// <param name="classDescriptor">Class schema element descriptor.</param>
		protected string GenerateItemNamePrefix(IDesignItem item, DesignModeClassDescriptor classDescriptor) {
			// Unlike the private overload, this one does not add item.NamePrefix.
			return string.IsNullOrEmpty(classDescriptor.DefNamePrefix) ? item.GetType().Name :
					 classDescriptor.DefNamePrefix;
		}

		/// <summary>
		/// Gets a value indicating whether it is required to use an alias in the source code.
		/// </summary>
		/// <returns>Flag indicating whether it is required to use an alias.</returns>
		protected virtual bool GetIsPrefixRequired() {
			// Schemas with no recorded version never require the prefix. A non-empty value that is
			// not a valid version string makes the Version constructor throw.
			if (CreatedInVersion.IsNullOrEmpty()) return false;
			return new Version(CreatedInVersion) >= FeatureUtilities.GetVersionWithRequiredPrefix();
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Loading localized values from the warehouse.
		/// </summary>
		/// <param name="culturesInfo">List of cultural specific data.</param>
		internal virtual void LoadLocalizableValues(IEnumerable<CultureInfo> culturesInfo) {
			Caption.LoadCultureValues(culturesInfo);
			Description.LoadCultureValues(culturesInfo);
			if (LocalizableStrings.Count > 0) {
				LocalizableStrings.LoadLocalizableValues(culturesInfo);
			}
			if (HasMethods) {
				Methods.LoadLocalizableValues(culturesInfo);
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Source code resource manager schema name.
		/// </summary>
		/// <param name="schemaRealUId">Schema real UId.</param>
		/// <returns>Resource manager name.</returns>
		public static string GetShemaResourceManagerName(Guid schemaRealUId) {
			// Uses the "N" format, which gives 32 hex digits with no hyphens or braces.
			return schemaRealUId.ToString("N");
		}

		/// <summary>
		/// Source code resource manager schema name.
		/// </summary>
		/// <returns>Resource manager name.</returns>
		public override string GetResourceManagerName() {
			return GetShemaResourceManagerName(UId);
		}

		/// <summary>
		/// Saves diagram details to the data recorder.
		/// </summary>
		/// <param name="writer">Data recorder.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteStartCollection(MethodsPropertyName);
			Methods.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(LocalizableStringsPropertyName);
			LocalizableStrings.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(UsingsPropertyName);
			Usings.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteValue(PackageUIdPropertyName, PackageUId, Guid.Empty);
			writer.WriteValue(ExtendParentPropertyName, ExtendParent, false);
			writer.WriteValue(CreatedInVersionMetaPropertyName, CreatedInVersion, string.Empty);
			writer.WriteValue(DenyExtendingPropertyName, DenyExtending, false);
		}

		/// <summary>
		/// Handles the change of the schema name.
		/// </summary>
		/// <param name="oldName">Old item name.</param>
		public override void HandleNameChanging(string oldName) {
			base.HandleNameChanging(oldName);
			// OldName is recorded even before initialization, but the rename change is queued only
			// for initialized schemas, such as those not still being loaded.
			OldName = oldName;
			if (!IsInitialized) {
				return;
			}
			RenameLocalizedProperty(oldName, null);
		}

		/// <summary>
		/// Initializes inheritance statuses for schema properties with default values.
		/// </summary>
		public virtual void SetDefInheritance() {}

		/// <summary>
		/// Initializes the localized item values.
		/// </summary>
		/// <param name="resourceManagerName">Initialized name of the resource manager.</param>
		/// <param name="resourceGroupName">Initialized name of the resource group.</param>
		public virtual void InitializeLocalizableValues(string resourceManagerName,
				string resourceGroupName) {
			InitializeLocalizableValues(resourceManagerName, resourceGroupName, false);
		}

		/// <summary>
		/// Initializes the localized item values.
		/// </summary>
		/// <param name="resourceManagerName">Initialized name of the resource manager.</param>
		public virtual void InitializeLocalizableValues(string resourceManagerName) {
			InitializeLocalizableValues(resourceManagerName, null);
		}

		/// <summary>
		/// Reinitialize the localized item values.
		/// </summary>
		/// <param name="resourceManagerName">Initialized name of the resource manager.</param>
		/// <param name="resourceGroupName">Initialized name of the resource group.</param>
		public virtual void ReInitializeLocalizableValues(string resourceManagerName, string resourceGroupName = null) {
			InitializeLocalizableValues(resourceManagerName, resourceGroupName, true);
		}

		/// <summary>
		/// Gets the list of scheme localized values.
		/// </summary>
		/// <param name="values">List of scheme localized values.</param>
		public virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			GetLocalizableValues(values, false);
		}

		/// <summary>
		/// Gets the list of scheme localized values.
		/// </summary>
		/// <param name="values">List of scheme localized values.</param>
		/// <param name="includeInherited">Include inherited items.</param>
		public virtual void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			// includeInherited is not used by this base implementation.
			values.Add(Caption);
			values.Add(Description);
			if (LocalizableStrings.Count > 0) {
				LocalizableStrings.GetLocalizableValues(values);
			}
			if (HasMethods) {
				Methods.GetLocalizableValues(values);
			}
		}

		/// <summary>
		/// Loading localized values from the warehouse.
		/// </summary>
		public virtual void LoadLocalizableValues() {
			// Loads the values for every culture of the general resource storage.
			LoadLocalizableValues(GeneralResourceStorage.Cultures);
		}

		/// <summary>
		/// Returns the list of parent schemes.
		/// </summary>
		/// <param name="realUIds">List of parent schemes.</param>
		public virtual void GetParentRealUIds(Collection<Guid> realUIds) {
		}

		public void InitializeLocalizableValues() {
			InitializeLocalizableValues(GetResourceManagerName());
		}

		/// <summary>
		/// Sets localized value of property.
		/// </summary>
		/// <param name="culture">Culture.</param>
		/// <param name="childProperty">Child schema item instance (may be null).</param>
		/// <param name="propertyName">Property name.</param>
		/// <param name="value">Localized value.</param>
		public void SetLocalizedPropertyValue(string culture, IMetaItem childProperty, string propertyName,
				string value) {
			Guid sourceUId = UId;
			// Change names are keyed as the schema name plus "Schema", with ".ChildName" appended
			// for child items. For example schema "Account" with child "Name" gives
			// "AccountSchema.Name".
			string name = Name + "Schema";
			if (childProperty != null) {
				name += "." + childProperty.Name;
				sourceUId = childProperty.UId;
			}
			LocalizablePropertyChanges.Add(culture, sourceUId, name, propertyName,
				SchemaLocalizablePropertyChangeAction.Edit, value);
		}

		/// <summary>
		/// Renames localized property.
		/// </summary>
		/// <param name="oldName">Old name.</param>
		/// <param name="childProperty">Child schema item instance (may be null).</param>
		public void RenameLocalizedProperty(string oldName, IMetaItem childProperty) {
			// A null or empty old name means nothing to rename, so no change is queued.
			if (string.IsNullOrEmpty(oldName)) {
				return;
			}
			Guid sourceUId = UId;
			string name = Name + "Schema";
			if (childProperty != null) {
				// The old key is built from the current schema name, so this assumes the schema
				// itself is not renamed together with the child.
				oldName = name + "." + oldName;
				name = name + "." + childProperty.Name;
				sourceUId = childProperty.UId;
			} else {
				oldName += "Schema";
			}
			// Rename changes use an empty culture, so there is at most one rename per source, and
			// its action value is the new key name.
			LocalizablePropertyChanges.Add(string.Empty, sourceUId, oldName, string.Empty,
				SchemaLocalizablePropertyChangeAction.Rename, name);
		}

		/// <summary>
		/// Setting the instance initialization status.
		/// </summary>
		public virtual void InitializePrimaryInfo() {
			_isInitialized = true;
		}

		/// <summary>
		/// Gets a collection of source code schema references.
		/// </summary>
		/// <returns>Collection of compiler source code schema.</returns>
		public virtual CodeCompilerReferenceCollection GetSchemaReferences() {
			var referenceCollection = new CodeCompilerReferenceCollection();
			// Method-level references come first, then each method's references. Duplicates are
			// added again, not merged.
			foreach (CodeCompilerReference reference in Methods.References) {
				referenceCollection.Add(reference);
			}
			foreach (SchemaMethod method in Methods) {
				foreach (CodeCompilerReference schemaReference in method.References) {
					referenceCollection.Add(schemaReference);
				}
			}
			return referenceCollection;
		}

		public LocalizableString GenerateItemCaption(DesignModeClassDescriptor classDescriptor, int index) {
			// Uses the descriptor's Description as the caption base when it has a value for the
			// current culture, and falls back to Caption otherwise.
			bool isClassDescriptorCaptionCaptionExist = classDescriptor.Description.HasCultureValue(
				GeneralResourceStorage.CurrentCulture);
			LocalizableString caption = new LocalizableString(isClassDescriptorCaptionCaptionExist ?
				classDescriptor.Description : classDescriptor.Caption);
			foreach (CultureInfo culture in GeneralResourceStorage.Cultures) {
				// Appends the index in each culture, for example "Argument" and 2 give "Argument
				// 2". Cultures without a value get an empty string rather than a bare index.
				caption.SetCultureValue(culture, !caption.HasCultureValue(culture) ? string.Empty :
					caption.GetCultureValue(culture) + " " + index);
			}
			return caption;
		}

		/// <summary>
		/// Returns the first index, counting from 1, at which the name prefix followed by the index names no
		/// item of the schema. For prefix "Method", with "Method1" taken, the result is 2.
		/// </summary>
		/// <param name="namePrefix">Name prefix.</param>
		public virtual int GenerateItemUniqueIndex(string namePrefix) {
			var metaItems = new List<IMetaItem>();
			GetMetaItems(metaItems);
			var names = new HashSet<string>(metaItems.Select(metaItem => metaItem.Name));
			int index = 0;
			string name;
			do {
				index++;
				name = namePrefix + index.ToString(CultureInfo.InvariantCulture);
			} while (names.Contains(name));
			return index;
		}

		public virtual void SetUniqueNameAndCaptionForItem(IDesignItem item,
				DesignModeClassDescriptor classDescriptor, int index) {
			string prefix = GenerateItemNamePrefix(item, classDescriptor);
			item.Name = prefix + index;
			item.Caption = GenerateItemCaption(classDescriptor, index);
		}

		public void SetUniqueNameAndCaptionForItem(IDesignItem item) {
			DesignModeItemKind itemKind = DesignModeItemKind.All;
			DesignModeUsageType usageType = DesignModeUsageType.Available;
			DesignModeClassDescriptor classDescriptor = AppManagerProvider.AppConnection.DesignModeClassResolver.
				ResolveClass(item.GetType(), itemKind, usageType);
			string prefix =  GenerateItemNamePrefix(item, classDescriptor);
			// GenerateItemUniqueIndex gets the full prefix, and the overload below computes the
			// same prefix again from it.
			int index = GenerateItemUniqueIndex(prefix);
			SetUniqueNameAndCaptionForItem(item, classDescriptor, index);
		}

		public void SetUniqueNameAndCaptionForItem<TItemType>(TItemType item, MetaItemCollection<TItemType> items)
				where TItemType : class, IMetaItem {
			DesignModeItemKind itemKind = DesignModeItemKind.All;
			DesignModeUsageType usageType = DesignModeUsageType.Available;
			DesignModeClassDescriptor classDescriptor = AppManagerProvider.AppConnection.DesignModeClassResolver.
				ResolveClass(item.GetType(), itemKind, usageType);
			// The index comes from the target collection, so uniqueness is only among the items of
			// that collection.
			int index = items.GenerateItemUniqueNameIndex(classDescriptor, item.NamePrefix);
			SetUniqueNameAndCaptionForItem(item, classDescriptor, index);
		}

		public virtual void GetMetaItems(ICollection<IMetaItem> metaItems) {
			metaItems.Add(this);
			Methods.GetMetaItems(metaItems);
			LocalizableStrings.GetMetaItems(metaItems);
			Usings.GetMetaItems(metaItems);
		}

		/// <summary>
		/// Получает является ли имя схемы валидным.
		/// </summary>
		/// <param name="name">Имя.</param>
		/// <value>Значение.</value>
		public virtual bool GetIsNamePrefixValid(string name) {
			// Valid when no prefix is required, when no prefix is configured, or when the name
			// starts with the prefix, matched ordinally and so case-sensitive.
			return !GetIsPrefixRequired() || SchemaNamePrefix.IsNullOrEmpty() ||
				   name.StartsWith(SchemaNamePrefix, StringComparison.Ordinal);
		}
		#endregion
	}

}
