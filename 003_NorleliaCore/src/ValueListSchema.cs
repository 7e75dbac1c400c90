namespace Norlelia.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Norlelia.Common;
    using Norlelia.Core.CodeGeneration;

	#region Class: ValueListSchema

	[MetaTypeAttribute("{8ADB9C88-8372-4996-AA4D-D8EB8B3A6936}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core", OverrideResources = true)]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "Behaviour", Position = 2)]
	[DesignModeProperty(Name = "Caption", Group = "General",
		OverrideResources = true, Position = 1, UsageType = DesignModeUsageType.General, AllowEditInherited = true,
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Name", Group = "General", OverrideResources = true,
		Position = 2, UsageType = DesignModeUsageType.General, IsRequired = true, AllowEditInherited = true)]
	[DesignModeProperty(Name = "AutoValues", Group = "Behaviour", OverrideResources = true,
		Position = 3, UsageType = DesignModeUsageType.General, AllowEditInherited = true)]
	[DesignModeProperty(Name = "Flags", Group = "Behaviour", OverrideResources = true,
		Position = 4, UsageType = DesignModeUsageType.General, AllowEditInherited = true)]
	[DesignModeProperty(Name = "Items", UsageType = DesignModeUsageType.None, MetaPropertyName = "HE2")]
	public class ValueListSchema : Schema, ISchemaManagerSchema<ValueListSchema>
	{
		#region Constants: Private

		private const string ParentSchemaUIdPropertyName = "HE1";

		private const string ItemsPropertyName = "HE2";

		private const string AutoValuesPropertyName = "HE3";

		private const string FlagsPropertyName = "HE4";

		#endregion

		#region Fields: Protected

		[System.CLSCompliant(false)]
		protected string _resourceManagerName;

		[System.CLSCompliant(false)]
		protected string _resourceGroupName;

		#endregion

		#region Fields: Private

		private readonly ValueListSchemaManager _valueListSchemaManager;

		private Guid _parentSchemaUId;

		private bool _isParentSchemaInitialized;

		private ValueListSchema _parentSchema;

		private ValueListSchemaItemCollection _items;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchema"/> class.
		/// </summary>
		/// <param name="valueListSchemaManager">Implements <see cref="IManager"/> interface.</param>
		public ValueListSchema(ValueListSchemaManager valueListSchemaManager)
			: base(valueListSchemaManager) {
			_valueListSchemaManager = valueListSchemaManager;
			Caption = new LocalizableString("Norlelia.Core", "ValueListSchema.Caption");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchema"/> class.
		/// </summary>
		/// <param name="source">Source schema of value list.</param>
		/// <param name="isShallowClone">Indicates whether to skip copying the items of the source schema.</param>
		public ValueListSchema(ValueListSchema source, bool isShallowClone)
			: base(source) {
			_valueListSchemaManager = source.ValueListSchemaManager;
			ParentSchemaUId = source.ParentSchemaUId;
			// A shallow clone leaves the items unset, so they are created lazily on first access
			// instead of being copied. AutoValues and Flags are not copied by this constructor.
			if (!isShallowClone) {
				_items = new ValueListSchemaItemCollection(source.Items);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchema"/> class.
		/// </summary>
		/// <param name="source">Source schema of value list.</param>
		public ValueListSchema(ValueListSchema source)
			: base(source) {
			_valueListSchemaManager = source.ValueListSchemaManager;
			ParentSchemaUId = source.ParentSchemaUId;
			AutoValues = source.AutoValues;
			Flags = source.Flags;
			// Items are deep-copied; each copy gets a new UId, so the items of a clone never share
			// identity with those of the source.
			_items = new ValueListSchemaItemCollection(source.Items);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets instance of <see cref="IManager"/> interface.
		/// </summary>
		public override IManager Manager {
			get {
				return _valueListSchemaManager;
			}
		}

		/// <summary>
		/// Gets the manager of the value list.
		/// </summary>
		public ValueListSchemaManager ValueListSchemaManager {
			get {
				return _valueListSchemaManager;
			}
		}

		/// <summary>
		/// Gets or sets the unique id of the value list parent.
		/// </summary>
		public Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			set {
				_parentSchemaUId = value;
				// Changing the id drops the cached parent so the next read of ParentSchema
				// resolves it again.
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		/// <summary>
		/// Gets or sets the schema with the value list parent.
		/// </summary>
		public ValueListSchema ParentSchema {
			get {
				// The parent is resolved once and cached, including a null result, until
				// ParentSchemaUId or ParentSchema is set again.
				if (!_isParentSchemaInitialized) {
					// A schema read from metadata resolves its parent from metadata through the
					// system user connection; otherwise it takes the instance already held by the
					// manager.
					if (!IsSerializedFromMetaData) {
						_parentSchema = ValueListSchemaManager.FindInstanceByUId(ParentSchemaUId);
					} else {
						var item = ValueListSchemaManager.GetItemFromMetaData(ParentSchemaUId, SystemUserConnection);
						_parentSchema = (item != null) ? item.Instance : null;
					}
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				// Setting null stores Guid.Empty and marks the parent as resolved, so no lookup
				// happens later.
				_parentSchemaUId = (value == null) ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Gets the value list items collection.
		/// </summary>
		[MetaTypeProperty("{9841F8CA-4EBC-4F62-81B7-D9101C9A8F76}")]
		public ValueListSchemaItemCollection Items {
			get {
				if (_items == null) {
					InitializeItems();
					// Item captions are bound only once a resource manager has been set through
					// InitializeLocalizableValues; before that, lazily created items have no
					// localized captions.
					if (!string.IsNullOrEmpty(_resourceManagerName)) {
						InitializeItemsLocalizableValues();
					}
				}
				return _items;
			}
		}

		public bool AutoValues { get; set; }

		public bool Flags { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Iterates schema properties data from the data reader. 
		/// </summary>
		/// <param name="reader">Data reader.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ParentSchemaUIdPropertyName:
					ParentSchemaUId = reader.GetGuidValue();
					break;
				case ItemsPropertyName:
					// Items are stored as a nested collection: the reader steps into it, the items
					// read their own values, and the reader steps back out so reading of the
					// schema's remaining properties continues at the right level.
					reader.ReadInto();
					Items.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case AutoValuesPropertyName:
					AutoValues = reader.GetBoolValue();
					break;
				case FlagsPropertyName:
					Flags = reader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// Updates schema localization after reading metadata. 
		/// Translation is executed from the resource manager.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Non-core schemas rebind captions from storage before culture values are loaded; core
			// schemas load them straight away.
			if (!IsCoreSchema) {
				InitializeLocalizableValues();
			}
			LoadLocalizableValues();
		}

		/// <summary>
		/// Initializes localizable properties.
		/// </summary>
		protected virtual void InitializeItemsLocalizableValues() {
			// Without a group name the items group is just "Items"; with group "MyList" it becomes
			// "MyList.Items", and each item adds ".<item name>" to that.
			var resourceGroupName = StringUtilities.ConcatIfNotEmpty(new [] {_resourceGroupName, "Items"}, ".");
			// Core schemas resolve item captions through the creating schema's resource group;
			// others read from Storage under this schema's group.
			if (IsCoreSchema) {
				Items.InitializeSysLocalizableValues(_resourceManagerName, resourceGroupName);
			} else {
				Items.InitializeLocalizableValues(Storage, _resourceManagerName, resourceGroupName);
			}
		}

		protected virtual void InitializeProperties() {
			UId = new Guid("{FFD66D1F-F7A2-4812-88BF-7DF6DDB90753}");
			Name = "ValueList";
			Flags = false;
			AutoValues = true;
		}

		/// <summary>
		/// Initializes a new value list item collection.
		/// </summary>
		protected virtual void InitializeItems() {
			_items = new ValueListSchemaItemCollection {
				ParentMetaSchema = this
			};
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Initializes schema name, manager etc. All actions occur without access to metadata.
		/// </summary>
		public override void InitializePrimaryInfo() {
			// Properties and an empty item collection come first so that LoadLocalizableValues
			// iterates the items already created before the base initialization runs.
			InitializeProperties();
			InitializeItems();
			LoadLocalizableValues();
			base.InitializePrimaryInfo();
		}

		/// <summary>
		/// Write schema values as metadata in to a data writer.
		/// </summary>
		/// <param name="writer">Data writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The third argument is the default for the value; AutoValues defaults to true and
			// Flags to false, which matches InitializeProperties.
			writer.WriteValue(ParentSchemaUIdPropertyName, ParentSchemaUId, Guid.Empty);
			writer.WriteValue(AutoValuesPropertyName, AutoValues, true);
			writer.WriteValue(FlagsPropertyName, Flags, false);
			writer.WriteStartCollection(ItemsPropertyName);
			Items.WriteMetaData(writer);
			writer.WriteFinishCollection();
		}

		/// <summary>
		/// Initializes schema fields CreatedInSchemaUId.
		/// </summary>
		public override void InitializeCreatedInSchemaUId() {
		}

		/// <summary>
		/// Initializes schema fields ModifiedInSchemaUId.
		/// </summary>
		public override void InitializeModifiedInSchemaUId() {
		}

		/// <summary>
		/// Creates a new instance of schema, which is configured as original.
		/// </summary>
		/// <returns>A reference to a clone of this instance.</returns>
		public override object Clone() {
			return new ValueListSchema(this);
		}

		/// <summary>
		/// Assigns the parent schema; returns false if it is already the parent.
		/// </summary>
		public bool AssignParentSchema(ValueListSchema parentSchema) {
			if (parentSchema != null && parentSchema.UId == ParentSchemaUId) {
				return false;
			}
			ParentSchema = parentSchema;
			return true;
		}

		/// <summary>
		/// Initializes localizable schema properties.
		/// </summary>
		/// <param name="resourceManagerName">Resource name.</param>
		/// <param name="resourceGroupName">Name of resource group to get resources.</param>
		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName = null) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			_resourceManagerName = resourceManagerName;
			_resourceGroupName = resourceGroupName;
			InitializeItemsLocalizableValues();
		}

		/// <summary>
		/// Gets the collection of meta elements. For this instance includes the value list items.
		/// </summary>
		/// <param name="metaItems">Collection of meta elements.</param>
		public override void GetMetaItems(ICollection<IMetaItem> metaItems) {
			base.GetMetaItems(metaItems);
			Items.GetMetaItems(metaItems);
		}

		/// <summary>
		/// Gets a list of all the localizable values the instance. Is used to load culture values.
		/// </summary>
		/// <param name="values">Values collection.</param>
		/// <param name="includeInherited">Value indicating whether to include values of inherited schemas.</param>
		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			foreach (var item in Items) {
				values.Add(item.Caption);
				values.Add(item.Description);
			}
		}

		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			foreach (var item in Items) {
				item.Caption.LoadCultureValues();
				item.Description.LoadCultureValues();
			}
		}

		#endregion
	}

	#endregion

	#region Class: ValueListSchemaItem

	[MetaTypeAttribute("{609D6F99-9885-41C7-9539-E5B876D7FFF9}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core", OverrideResources = true)]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "Caption", Group = "General", OverrideResources = true,
		Position = 1, UsageType = DesignModeUsageType.General, AllowEditInherited = true, MetaPropertyName = "HF2",
		ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Name", Group = "General", OverrideResources = true,
		Position = 2, UsageType = DesignModeUsageType.General, IsRequired = true, AllowEditInherited = true,
		MetaPropertyName = "A2")]
	[DesignModeProperty(Name = "Value", Group = "General", OverrideResources = true,
		Position = 3, UsageType = DesignModeUsageType.General, AllowEditInherited = true, MetaPropertyName = "HF1")]
	public class ValueListSchemaItem : SchemaProperty
	{
		#region Constants: Private

		private const string NamePropertyName = "A2";

		private const string ValuePropertyName = "HF1";

		private const string CaptionPropertyName = "HF2";

		#endregion

		#region Fields: Private

		private bool _isCaptionInitialized;

		private LocalizableString _caption;

		private bool _isDescriptionInitialized;

		private LocalizableString _description;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchemaItem"/> class.
		/// </summary>
		public ValueListSchemaItem() {
			UId = Guid.NewGuid();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchemaItem"/> class.
		/// </summary>
		/// <param name="source">Source item of value list.</param>
		public ValueListSchemaItem(ValueListSchemaItem source)
			: base(source) {
			// The copy always gets a fresh UId rather than the source's, and Caption is assigned
			// by reference, so both items share the same LocalizableString.
			UId = Guid.NewGuid();
			Name = source.Name;
			Caption = source.Caption;
			Value = source.Value;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the value list item caption.
		/// </summary>
		[MetaTypeProperty("{DF0493F5-22A6-4719-B47B-AC2B716690C6}", "Norlelia.Core", "ValueListSchemaItem.Caption")]
		public override LocalizableString Caption {
			get {
				// The flag lets a caption explicitly set to null stay null instead of being
				// replaced with an empty string.
				if (!_isCaptionInitialized) {
					_caption = new LocalizableString();
					_isCaptionInitialized = true;
				}
				return _caption;
			}
			set {
				_caption = value;
				_isCaptionInitialized = true;
			}
		}

		/// <summary>
		/// Gets or sets the value list item description.
		/// </summary>
		[MetaTypeProperty("{9A96D148-207E-49EB-A743-897394BEA31B}", "Norlelia.Core", "ValueListSchemaItem.Description.Caption")]
		public override LocalizableString Description {
			get {
				if (!_isDescriptionInitialized) {
					_description = new LocalizableString();
					_isDescriptionInitialized = true;
				}
				return _description;
			}
			set {
				_description = value;
				_isDescriptionInitialized = true;
			}
		}

		/// <summary>
		/// Gets or sets the value list item value.
		/// </summary>
		public int Value { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Iterates schema property data from the data reader.
		/// </summary>
		/// <param name="reader">Data reader.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case NamePropertyName:
					Name = reader.GetStringValue();
					break;
				case ValuePropertyName:
					Value = reader.GetIntValue();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		internal void InitializeSysLocalizableValues(string resourceManagerName, string resourceGroupName) {
			// This assumes the item belongs to a ValueListSchema; a null or foreign parent fails
			// with a NullReferenceException on the next line.
			var parentSchema = ParentMetaSchema as ValueListSchema;
			// An item created in this schema takes its captions from the group built by the
			// caller. An inherited item takes them from the schema that created it, under "<schema
			// name>.Items.<item name>", where the schema name is the part of that schema's type
			// name after the last dot.
			if (CreatedInSchemaUId == parentSchema.UId) {
				InitializeLocalizableValues(null, resourceManagerName, resourceGroupName, false);
			} else {
				var createdInSchema = parentSchema.ValueListSchemaManager.GetItemByUId(CreatedInSchemaUId);
				// If the type name has no dot, LastIndexOf returns -1 and Substring(0) yields the
				// whole name.
				int index = createdInSchema.TypeName.LastIndexOf('.');
				var schemaName = createdInSchema.TypeName.Substring(index + 1);
				InitializeLocalizableValues(null, resourceManagerName, schemaName + ".Items." + Name, false);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a new value list item.
		/// </summary>
		/// <returns>A new value list item.</returns>
		public override object Clone() {
			// Clone returns a new empty item with a new UId and copies no values from this
			// instance.
			return new ValueListSchemaItem();
		}

		/// <summary>
		/// Write schema values as metadata in to a data writer.
		/// </summary>
		/// <param name="writer">Meta data writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// A Value of 0 is treated as the default.
			writer.WriteValue(ValuePropertyName, Value, 0);
		}

		#endregion
	}

	#endregion

	#region Class: ValueListSchemaItemCollection

	public class ValueListSchemaItemCollection : FactoryMetaItemCollection<ValueListSchemaItem>
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchemaItemCollection"/> class.
		/// </summary>
		public ValueListSchemaItemCollection() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchemaItemCollection"/> class.
		/// </summary>
		/// <param name="source">Source collection of value list items.</param>
		public ValueListSchemaItemCollection(ValueListSchemaItemCollection source) {
			foreach (var item in source) {
				Add(new ValueListSchemaItem(item));
			}
		}

		#endregion

		#region Methods: Internal

		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName) {
			foreach (ValueListSchemaItem item in this) {
				// Each item reads its resources from "<group>.<item name>", so renaming an item
				// changes which resources it uses.
				item.InitializeLocalizableValues(storage, resourceManagerName,
					resourceGroupName + "." + item.Name, false);
			}
		}

		internal void InitializeSysLocalizableValues(string resourceManagerName, string resourceGroupName) {
			foreach (ValueListSchemaItem item in this) {
				item.InitializeSysLocalizableValues(resourceManagerName, resourceGroupName + "." + item.Name);
			}
		}

		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (var item in this) {
				metaItems.Add(item);
			}
		}

		#endregion
	}

	#endregion

	#region Class: ValueListSchemaGenerator

	public class ValueListSchemaGenerator : SchemaCodeGenerator<ValueListSchema>
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchemaGenerator"/> class.
		/// </summary>
		/// <param name="userConnection">The user connection.</param>
		/// <param name="namespaceName">Namespace for generator schema.</param>
		public ValueListSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Methods: Private

		private static void WriteSchemaClassPrimaryInfo(SchemaCodeGeneratorResource<ValueListSchema> resource,
				ValueListSchema valueListSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			// These lines form the body of the generated InitializeProperties override. Booleans
			// are lowercased so they are valid C# literals.
			var getProperties = new Collection<string> {
				string.Format("UId = {0};", GeneratorUtilities.GenerateValue(valueListSchema.UId)),
				string.Format("RealUId = {0};", GeneratorUtilities.GenerateValue(valueListSchema.RealUId)),
				string.Format("Name = \"{0}\";", resource.Name),
				string.Format("ParentSchemaUId = {0};", GeneratorUtilities.GenerateValue(valueListSchema.ParentSchemaUId)),
				string.Format("CreatedInPackageId = {0};", GeneratorUtilities.GenerateValue(valueListSchema.CreatedInPackageId)),
				string.Format("Flags = {0};", valueListSchema.Flags.ToString().ToLower()),
				string.Format("AutoValues = {0};", valueListSchema.AutoValues.ToString().ToLower()),
			};
			foreach (var referenceSchemaUId in valueListSchema.ReferenceSchemaUIds) {
				getProperties.Add(string.Format("ReferenceSchemaUIds.Add({0});",
					GeneratorUtilities.GenerateValue(referenceSchemaUId)));
			}
			var getItems = new Collection<string>();
			var items = valueListSchema.Items;
			for (var i = 0; i < items.Count; i++) {
				// With AutoValues on, the stored Value is ignored and each item is emitted with
				// its position as value, so the first item gets 0, the second 1, and so on;
				// reordering items changes the generated values.
				var itemValue = valueListSchema.AutoValues ? i: items[i].Value;
				getItems.Add(string.Format("Items.Add(new ValueListSchemaItem() " +
					"{{ Name = \"{0}\", Value = {1}, CreatedInPackageId = {2} }});",
					items[i].Name, itemValue, GeneratorUtilities.GenerateValue(items[i].CreatedInPackageId)));
			}
			// The generated InitializeProperties and InitializeItems override the virtual methods
			// of ValueListSchema, so the generated class rebuilds the schema without reading
			// metadata.
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeProperties", true,
				string.Empty, true, string.Empty, getProperties));
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeItems", true,
				string.Empty, true, string.Empty, getItems));
		}

		private void WriteEnum(GeneratorContext context, SchemaCodeGeneratorResource<ValueListSchema> resource) {
			var enumTokens = new Collection<string>();
			var items = resource.Item.Items;
			for (var i = 0; i < items.Count; i++) {
				// With AutoValues on, no explicit value is written, so the compiler numbers
				// members from 0 by position, which matches the values emitted for
				// InitializeItems. With AutoValues off, the stored Value is written, e.g. "Active
				// = 5,". The last member gets no trailing comma.
				var enumToken = string.Format("{0}{1}{2}", items[i].Name,
					resource.Item.AutoValues ? string.Empty : " = " + items[i].Value,
					(i < items.Count - 1) ? "," : string.Empty);
				enumTokens.Add(enumToken);
			}
			// One open token is closed before the enum is written, so the enum is emitted after
			// the body of the schema class rather than inside it.
			context.CloseOpenedTokens(1);
			WriteEnum(context, resource.Name, enumTokens, resource.Item.Flags);
		}

		private Collection<CodeGenerator.BaseMethodCollectionItem> GetConstructorCollection(string schemaName) {
			// The generated class gets the same three constructors as ValueListSchema, each
			// passing its arguments on to the base.
			return new Collection<CodeGenerator.BaseMethodCollectionItem> {
				new CodeGenerator.BaseMethodCollectionItem("ValueListSchemaManager valueListSchemaManager",
					true, "valueListSchemaManager", new Collection<string>()),
				new CodeGenerator.BaseMethodCollectionItem(schemaName + " source, bool isShallowClone",
					true, "source, isShallowClone"),
				new CodeGenerator.BaseMethodCollectionItem(schemaName + " source", true, "source"),
			};
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Writes the body of schema class.
		/// </summary>
		/// <param name="context">Context for generator by schema.</param>
		/// <param name="resource">Schema resource.</param>
		/// <param name="sourceVisibility">Constants visibility in the configuration class.</param>
		protected override void WriteSchemaClassBody(GeneratorContext context,
				SchemaCodeGeneratorResource<ValueListSchema> resource, GeneratorTokenVisibility sourceVisibility) {
			var valueListSchema = resource.Item;
			WriteConstructorCollection(context, resource.SchemaName, GeneratorTokenVisibility.Public,
				GetConstructorCollection(resource.SchemaName));
			var protectedMethods = new Collection<CodeGenerator.MethodCollectionItem>();
			WriteSchemaClassPrimaryInfo(resource, valueListSchema, protectedMethods);
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, protectedMethods);
			WriteEnum(context, resource);
		}

		/// <summary>
		/// Adds the namespaces used by the generated code.
		/// </summary>
		/// <param name="commonUsingCollection">List of namespaces to be included.</param>
		/// <param name="schema">Schema.</param>
		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection,
				ValueListSchema schema) {
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("Norlelia.Core");
		}

		#endregion
	}

	#endregion

	#region Class: ValueListSchemaManager

	/// <summary>
	/// Manages value list schemas.
	/// </summary>
	public class ValueListSchemaManager : SchemaManager<ValueListSchema>
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ValueListSchemaManager"/> class.
		/// </summary>
		public ValueListSchemaManager() {
			Namespace = "Norlelia.Configuration";
		}

		#endregion

		#region Properties: Protected

		protected override string ItemTypeName {
			get {
				return "ValueList";
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets caption the value list manager.
		/// </summary>
		public override string ItemCaption {
			get {
				return new LocalizableString("Norlelia.Core", "ValueListSchemaManager.ItemCaption");
			}
		}

		/// <summary>
		/// Gets resource the value list manager.
		/// </summary>
		public override string ResourceManagerName {
			get {
				return "Norlelia.Core";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Initializes default schema.
		/// </summary>
		/// <returns>Returns new instance of <see cref="ValueListSchema"/>.</returns>
		protected override ValueListSchema InitializeDefSchema() {
			return new ValueListSchema(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Initializes SchemaManager.
		/// </summary>
		/// <param name="provider">Schema manager provider.</param>
		/// <param name="configuration">Schema manager configuration.</param>
		public override void Initialize(SchemaManagerProvider provider, SchemaManagerProviderConfigurationElement configuration) {
			base.Initialize(provider, configuration);
			// The manager records whether its items were initialized as part of its own
			// initialization.
			IsItemsInitialized = InitializeItems();
		}

		/// <summary>
		/// Provides code generator for the current <see cref="ValueListSchema"/>.
		/// </summary>
		/// <param name="userConnection">The user connection.</param>
		public override SchemaCodeGenerator<ValueListSchema> GetGenerator(UserConnection userConnection) {
			return new ValueListSchemaGenerator(userConnection, Namespace);
		}

		#endregion
	}

	#endregion

	#region Class: ValueListSchemaManagerUIdValuesProvider

	/// <summary>
	/// Provides value for <see cref="ValueListSchema.ParentSchemaUId"/> property.
	/// </summary>
	public class ValueListSchemaManagerUIdValuesProvider: DesignModeManagerUIdValuesProvider {
		#region Properties: Public

		public override string DataGetMethod {
			get {
				return "GetSchemaManagerDataProviderValues";
			}
		}

		#endregion

		#region Methods: Protected

		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			var managerName = "ValueListSchemaManager";
			// The manager is looked up by name on the user connection, so the name must match the
			// registered manager.
			return userConnection.GetSchemaManager(managerName);
		}

		#endregion
	}

	#endregion
}
