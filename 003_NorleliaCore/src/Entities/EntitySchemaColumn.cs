/*
 * Describes one column of an entity schema: it holds the column's settings, loads them one
 * metadata value at a time in ApplyMetaDataValue, and saves them in WriteMetaData under the short
 * keys declared below. Several values are derived on first read and then cached: the stored and
 * display column names, the index, the display value type, the name prefix and the default-value
 * object. Setters of Name, DataValueType, ReferenceSchema and ReferenceSchemaUId reset the name
 * caches, so the next read recomputes them from the current state. Lookup columns derive their
 * names and display type from the referenced schema's primary and primary display columns.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Diagnostics;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaColumn

	/// <summary>
	/// The scheme of the field entity. Contains descriptions of field existance rules and associations with external object dictionaries.
	/// </summary>
	[MetaType("{D82CE7A8-867C-4b64-B5D6-B380BACFEDB5}")]
	[DebuggerDisplay("Name={Name};DataValueType={DataValueType};IsVirtual={IsVirtual}")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "String", Position = 2)]
	[DesignModeGroup(Name = "Lookup", Position = 3)]
	[DesignModeGroup(Name = "Behaviour", Position = 5)]
	[DesignModeClass(DefNamePrefix = "Column")]
	[DesignModePropertyChangeHandler(Action = DesignModePropertyChangeHandlerAction.SetIsVisible, DependedProperties = "ReferenceSchemaUId",
		Property = "DataValueType", Values = "b295071f-7ea9-4e62-8d1a-919bf3732ff2", ActionValue = true,
		Name = "DataValueType.ChangeHandler.ReferenceSchemaUId")]
	[DesignModePropertyChangeHandler(Action = DesignModePropertyChangeHandlerAction.SetIsVisible, DependedProperties = "ReferenceEnumType",
		Values = "843cce32-51af-4442-b1e5-be74eb0a1a65", ActionValue = true, Property = "DataValueType",
		Name = "DataValueType.ChangeHandler.ReferenceEnumType")]
	[DesignModePropertyChangeHandler(Action = DesignModePropertyChangeHandlerAction.SetIsVisible, DependedProperties = "IsWeakReference",
		ActionValue = true, Property = "DataValueType", Values = "b295071f-7ea9-4e62-8d1a-919bf3732ff2",
		Name = "DataValueType.ChangeHandler.IsWeakReference")]
	[DesignModePropertyChangeHandler(Action = DesignModePropertyChangeHandlerAction.SetIsVisible, DependedProperties = "IsCascade",
		ActionValue = true, Property = "DataValueType", Values = "b295071f-7ea9-4e62-8d1a-919bf3732ff2",
		Name = "DataValueType.ChangeHandler.IsCascade")]
	[DesignModeProperty(Name = "Caption", AllowEditInherited = true, Group = "General", Position = 1, UsageType = DesignModeUsageType.General,
		MetaPropertyName = "E13", ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit, IsRequired = true)]
	[DesignModeProperty(Name = "Name", OverrideResources = true, Group = "General", Position = 2, UsageType = DesignModeUsageType.General, IsRequired = true)]
	[DesignModeProperty(Name = "DataValueType",
		Group = "General",
		Position = 3,
		UsageType = DesignModeUsageType.Advanced,
		AllowEmpty = false,
		ValuesProvider = "DataValueTypeManagerInstanceValuesProvider",
		IsRequired = true)]
	[DesignModeProperty(Name = "Description", Group = "General", Position = 4, MetaPropertyName = "E14",
		UsageType = DesignModeUsageType.Advanced, AllowEditInherited = true, ValuesProvider = "LocalizableStringProvider",
		Editor = "xtype=localizabletextedit", ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "ReferenceSchemaUId", Group = "Lookup", Position = 5, AllowEditInherited = true,
		ValuesProvider = "EntitySchemaManagerUIdValuesProvider", UsageType = DesignModeUsageType.General, OverrideResources = true)]
	[DesignModeProperty(Name = "IsCascade", Group = "Lookup", Position = 6, UsageType = DesignModeUsageType.General,
		MetaPropertyName = "E9")]
	[DesignModeProperty(Name = "IsWeakReference", Group = "Lookup", Position = 7, UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "E8")]
	[DesignModeProperty(Name = "RequirementType", Group = "Behaviour", Position = 8, UsageType = DesignModeUsageType.General,
		MetaPropertyName = "E2", ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "DefValue", Group = "Behaviour", MetaPropertyName = "E12", Position = 9, ValuesProvider = "ControlEntitySchemaColumnDefProvider",
		AllowEditInherited = true, UsageType = DesignModeUsageType.General,
		Editor = "xtype=controlentityschemacolumndefedit;dataProvider=controlentityschemacolumndefdataprovider",
		FormatType = DesignModePropertyScriptFormatType.SetMethod, ClientScriptFormat = "{0}.setImage({1});",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsValueCloneable", Group = "Behaviour", Position = 10, UsageType = DesignModeUsageType.General,
		MetaPropertyName = "E5", AllowEditInherited = true, ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsIndexed", Group = "Behaviour", Position = 11, UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "E6", ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsVirtual", Group = "Behaviour", Position = 12, UsageType = DesignModeUsageType.None, MetaPropertyName = "E4")]
	[DesignModeProperty(Name = "UsageType", Group = "Behaviour", Position = 15, UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "E15", ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsTrackChangesInDB", Group = "Behaviour", Position = 14, UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "E16", AllowEditInherited = true)]
	[DesignModeProperty(Name = "ColumnValueName", UsageType = DesignModeUsageType.None, MetaPropertyName = "E17")]
	[DesignModeProperty(Name = "DisplayColumnValueName", UsageType = DesignModeUsageType.None, MetaPropertyName = "E18")]
	[DesignModeProperty(Name = "IsMultiLineText", Group = "String", DefValue = false, Position = 17, MetaPropertyName = "E19",
			UsageType = DesignModeUsageType.General, ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsSimpleLookup", Group = "Lookup", DefValue = false, Position = 18, MetaPropertyName = "E20",
			UsageType = DesignModeUsageType.General, ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsLocalizable", Group = "String", DefValue = false, Position = 19, MetaPropertyName = "E21",
			UsageType = DesignModeUsageType.Advanced)]
	public class EntitySchemaColumn : SchemaProperty
	{

		#region Consts: Private

		// Each key is written by WriteMetaData and matched in ApplyMetaDataValue, and the same
		// strings appear as MetaPropertyName in the class attributes, so changing a key means
		// changing it in all three places.
		private const string RequirementTypePropertyName = "E2";

		private const string IsVirtualPropertyName = "E4";

		private const string IsValueCloneablePropertyName = "E5";

		private const string IsIndexedPropertyName = "E6";

		private const string ReferenceEnumTypePropertyName = "E7";

		private const string IsWeakReferencePropertyName = "E8";

		private const string IsCascadePropertyName = "E9";

		// Collection on reference diagram patterns.
		private const string ReferenceSchemaListPropertyName = "E11";

		// Unlike the scalar keys, this key and the reference list key hold nested content that is
		// read between ReadInto and ReadOut.
		private const string DefValuePropertyName = "E12";

		private const string CaptionPropertyName = "E13";

		private const string DescriptionPropertyName = "E14";

		private const string UsageTypePropertyName = "E15";

		private const string ColumnValueNamePropertyName = "E17";

		private const string DisplayColumnValueNamePropertyName = "E18";

		private const string IsMultiLineTextPropertyName = "E19";

		private const string IsSimpleLookupPropertyName = "E20";

		private const string IsLocalizablePropertyName = "E21";

		#endregion

		#region Consts: Internal

		// The only key declared internal, so other code in the assembly can refer to it.
		internal const string IsTrackChangesInDBPropertyName = "E16";

		#endregion

		#region Fields: Private

		// Starts as true to match DefValue = true on IsValueCloneable and the default passed to
		// WriteValue, so a column whose metadata has no E5 entry stays cloneable.
		private bool _isValueCloneable = true;

		// The flag, not a null check, marks the cache as valid, so a caption explicitly set to
		// null stays null instead of being replaced by an empty string.
		private bool _isCaptionInitialized;
		private LocalizableString _caption;

		private bool _isDescriptionInitialized;
		private LocalizableString _description;

		// Filled on first read of NamePrefix and never reset afterwards.
		private bool _isNamePrefixInitialized;
		private string _namePrefix;

		/// <summary>
		/// Diagram of reference templates used for searching values in a number of diagram objects.
		/// </summary>
		private EntitySchemaColumnReferenceSchemaCollection _referenceSchemaList;

		// Cached names, reset by the Name, DataValueType, ReferenceSchema and ReferenceSchemaUId
		// setters; the display name is also reset by ClearDisplayColumnValueNameCache.
		private bool _isColumnValueNameInitialized;
		private string _columnValueName;

		private bool _isDisplayColumnValueNameInitialized;
		private string _displayColumnValueName;

		// The index is built lazily by Index only while IsIndexed is true; setting IsIndexed to
		// false discards it and clears the flag.
		private bool _isIndexed = false;
		private bool _isIndexInitialized = false;
		private EntitySchemaIndex _index = null;

		// Cleared on every get and every set of ReferenceSchema, so it survives only until the
		// next access to that property.
		private Type _displayValueType;

		// Stays null until DefValue is read or set; HasDefValue and HasConstDefValue read this
		// field directly, so checking them never creates an object.
		private EntitySchemaColumnDef _defValue;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates an instance of the <see cref="EntitySchemaColumn"/> class.
		/// </summary>
		public EntitySchemaColumn() {
		}

		/// <summary>
		/// Creates an instance of the <see cref="EntitySchemaColumn"/> class.
		/// </summary>
		/// <param name="entitySchema">The parent schema object.</param>
		/// <param name="dataValueType">Data type.</param>
		public EntitySchemaColumn(EntitySchema entitySchema, DataValueType dataValueType) : base(entitySchema, dataValueType) {
			// The base constructor has already received dataValueType by this point; the check
			// guards the dereference on the next line.
			if (dataValueType == null) {
				throw new ArgumentNullException("dataValueType");
			}
			DataValueTypeManager = dataValueType.DataValueTypeManager;
		}

		/// <summary>
		/// Creates an instance of the <see cref="EntitySchemaColumn"/> class.
		/// </summary>
		/// <param name="source">An instance of the class serving as a source to initialize the values of
		/// the newly created instance.</param>
		public EntitySchemaColumn(EntitySchemaColumn source) : base(source) {
			// Values are copied through the property setters, so their side effects run on the new
			// column, for example the cache resets in ReferenceSchemaUId and ReferenceSchema.
			RequirementType = source.RequirementType;
			IsVirtual = source.IsVirtual;
			IsDBReadOnly = source.IsDBReadOnly;
			IsValueCloneable = source.IsValueCloneable;
			IsIndexed = source.IsIndexed;
			IsTrackChangesInDB = source.IsTrackChangesInDB;
			ReferenceValueListSchemaUId = source.ReferenceValueListSchemaUId;
			ReferenceEnumType = source.ReferenceEnumType;
			ReferenceSchemaUId = source.ReferenceSchemaUId;
			ReferenceSchema = source.ReferenceSchema;
			IsWeakReference = source.IsWeakReference;
			IsCascade = source.IsCascade;
			UsageType = source.UsageType;
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			IsMultiLineText = source.IsMultiLineText;
			IsSimpleLookup = source.IsSimpleLookup;
			IsLocalizable = source.IsLocalizable;
			// The copy gets its own collection built from the source's list, but only when that
			// list has items. The field is assigned directly, so the ReferenceSchemaList setter's
			// ParentMetaSchema and ParentColumn assignments do not run here.
			if(source.HasReferenceSchemaList) {
				_referenceSchemaList = new EntitySchemaColumnReferenceSchemaCollection(source._referenceSchemaList);
			}
			// Goes through the DefValue setter, which makes this new column the parent of the
			// copied default.
			if(source.HasDefValue) {
				DefValue = new EntitySchemaColumnDef(source.DefValue);
			}
		}

		#endregion

		#region Properties: Internal

		internal bool IsLocalizationText { get; set; }

		// A direct cast: a parent that is not an EntitySchema throws InvalidCastException, and a
		// null parent yields null.
		internal EntitySchema ParentSchema {
			get {
				return (EntitySchema)ParentMetaSchema;
			}
		}

		#endregion

		#region Properties: Public

		[DBMetaTypeProperty(DBMetaInfoItemType.Column | DBMetaInfoItemType.PrimaryKey | DBMetaInfoItemType.ForeignKey |
			DBMetaInfoItemType.DefValue, typeof(GuidDBMetaTypeConverter))]
		public override Guid UId {
			get {
				return base.UId;
			}
			set {
				base.UId = value;
			}
		}

		/// <summary>
		/// Gets or sets the column name.
		/// </summary>
		/// <value>The column name.</value>
		public override string Name {
			get {
				return base.Name;
			}
			set {
				// Renaming is refused for inherited columns. The check comes before the cache
				// reset, so a refused rename leaves the cached names as they were.
				if(IsInherited) {
					throw new ArgumentException(new LocalizableString("Norlelia.Core",
						"EntitySchemaColumn.Exception.InheritedColumnNameCanBeChanged"));
				}
				// Both derived names begin with Name, so they must be recomputed after a rename.
				_isColumnValueNameInitialized = false;
				_isDisplayColumnValueNameInitialized = false;
				base.Name = value;
			}
		}

		/// <summary>
		/// Gets or sets the column data type.
		/// </summary>
		/// <value>The column data type.</value>
		[DBMetaTypeProperty(DBMetaInfoItemType.Column, typeof(DataValueTypeDBMetaTypeConverter))]
		[MetaTypeProperty("{42C0C55C-E87F-44b9-A386-DB46F0A149F1}", Manager = "DataValueTypeManager")]
		public override DataValueType DataValueType {
			get {
				return base.DataValueType;
			}
			set {
				_isColumnValueNameInitialized = false;
				_isDisplayColumnValueNameInitialized = false;
				base.DataValueType = value;
			}
		}

		/// <summary>
		/// Gets or sets the column reference schema.
		/// </summary>
		/// <value>The column reference schema.</value>
		public override EntitySchema ReferenceSchema {
			get {
				// Even a read clears the cached display value type. DisplayValueType therefore
				// recomputes after any other code has touched ReferenceSchema, including the
				// ColumnValueName getter.
				_displayValueType = null;
				return base.ReferenceSchema;
			}
			set {
				_displayValueType = null;
				_isColumnValueNameInitialized = false;
				_isDisplayColumnValueNameInitialized = false;
				base.ReferenceSchema = value;
			}
		}

		[DBMetaTypeProperty(Core.DB.DBMetaInfoItemType.Column, typeof(Core.DB.GuidDBMetaTypeConverter))]
		[MetaTypeProperty("{0E119C8D-658F-4FF4-A605-9F34C1B00578}", Manager = "EntitySchemaManager")]
		public override Guid ReferenceSchemaUId {
			get {
				return base.ReferenceSchemaUId;
			}
			set {
				// The name caches depend on the referenced schema's primary columns, so changing
				// the referenced schema id invalidates them.
				base.ReferenceSchemaUId = value;
				_isColumnValueNameInitialized = false;
				_isDisplayColumnValueNameInitialized = false;
			}
		}

		[DBMetaTypeProperty(Core.DB.DBMetaInfoItemType.Column, typeof(Core.DB.GuidDBMetaTypeConverter))]
		[MetaTypeProperty("{6CA6792F-EA79-4405-BB17-06E74F958DB0}", Manager = "ValueListSchemaManager")]
		public override Guid ReferenceValueListSchemaUId {
			get {
				return base.ReferenceValueListSchemaUId;
			}
			set {
				base.ReferenceValueListSchemaUId = value;
			}
		}

		public override ValueListSchema ReferenceValueListSchema {
			get {
				return base.ReferenceValueListSchema;
			}
			set {
				base.ReferenceValueListSchema = value;
			}
		}

		/// <summary>
		/// Gets or sets the column display name.
		/// </summary>
		[DBMetaTypeProperty(Core.DB.DBMetaInfoItemType.Column, typeof(Core.DB.LocalizableStringDBMetaTypeConverter))]
		[MetaTypeProperty("{93A7D6E6-CFDE-4ed2-B731-FA1CFC932D55}", "Norlelia.Core", "EntitySchemaColumn.Caption")]
		public override LocalizableString Caption {
			get {
				// Creates an empty LocalizableString on first read, so the getter returns null
				// only if null was assigned explicitly.
				if(!_isCaptionInitialized) {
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
		/// Gets or sets the column description.
		/// </summary>
		/// <value>The column description.</value>
		[MetaTypeProperty("{4F7A4059-AA6C-4B1B-9D47-9C4D07F65B3D}", "Norlelia.Core", "EntitySchemaColumn.Description.Caption")]
		public override LocalizableString Description {
			get {
				if(!_isDescriptionInitialized) {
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

		[DBMetaTypeProperty(Core.DB.DBMetaInfoItemType.Column, typeof(Core.DB.GuidDBMetaTypeConverter))]
		public override Guid CreatedInSchemaUId { get; set; }

		// On first read this needs a non-null ParentSchema, because the prefix is taken from its
		// SystemUserConnection. Later changes to that prefix are not picked up.
		public override string NamePrefix {
			get {
				if(!_isNamePrefixInitialized) {
					_namePrefix = ParentSchema.SystemUserConnection.SchemaNamePrefix;
					_isNamePrefixInitialized = true;
				}
				return _namePrefix;
			}
		}

		/// <summary>
		/// Gets collection containing column object reference schemes.
		/// </summary>
		/// <value>The collection containing column object reference schemes.</value>
		[DBMetaTypeProperty(Core.DB.DBMetaInfoItemType.Column, typeof(Core.DB.ReferenceSchemaCollectionDBMetaTypeConverter))]
		[MetaTypeProperty("{677AB193-BBD6-476C-B06A-33C5A689E2CC}")]
		public EntitySchemaColumnReferenceSchemaCollection ReferenceSchemaList {
			get {
				// Reading the property creates an empty list wired to this column and its schema.
				// HasReferenceSchemaList still returns false until items are added.
				if(_referenceSchemaList == null) {
					_referenceSchemaList = new EntitySchemaColumnReferenceSchemaCollection {
						ParentMetaSchema = ParentSchema,
						ParentColumn = this
					};
				}
				return _referenceSchemaList;
			}
			set {
				// The value must not be null, because the setter immediately assigns its parent
				// links.
				_referenceSchemaList = value;
				_referenceSchemaList.ParentMetaSchema = ParentSchema;
				_referenceSchemaList.ParentColumn = this;
			}
		}

		public bool HasReferenceSchemaList {
			get {
				// True only for an existing list with at least one item. The copy constructor,
				// WriteMetaData and CanWriteColumnValueInfo use it to skip empty lists.
				return _referenceSchemaList != null && _referenceSchemaList.Count > 0;
			}
		}

		/// <summary>
		/// Gets or sets the name of the field containing the string value.
		/// </summary>
		/// <value>The column value name.</value>
		[MetaTypeProperty("{9604C0DD-B8AD-4E75-95A0-29FE6F60C00D}")]
		public virtual string ColumnValueName {
			get {
				// A value that was set or read from metadata is returned as is, even if it is null
				// or empty. For example, a non-lookup column "Amount" yields "Amount", and a
				// lookup column "Owner" whose referenced schema has primary column "Id" yields
				// "OwnerId". A lookup column without a referenced schema, or whose referenced
				// schema has no primary column, throws InvalidObjectStateException.
				if(_isColumnValueNameInitialized) {
					return _columnValueName;
				}
				if(!IsLookupType) {
					_columnValueName = Name;
					_isColumnValueNameInitialized = true;
					return _columnValueName;
				}
				if(ReferenceSchema == null) {
					throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
						"EntitySchemaColumn.Exception.ReferenceSchemaEmpty"), Caption);
				}
				var referencePrimaryColumn = ReferenceSchema.PrimaryColumn;
				if(referencePrimaryColumn == null) {
					throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
						"EntitySchemaColumn.Exception.PrimaryColumnInReferenceSchemaEmpty"), Caption, ReferenceSchema.Caption));
				}
				_columnValueName = Name + referencePrimaryColumn.Name;
				_isColumnValueNameInitialized = true;
				return _columnValueName;
			}
			set {
				_columnValueName = value;
				_isColumnValueNameInitialized = true;
			}
		}

		/// <summary>
		/// Gets or sets the name of the field used to display a value as a string.
		/// </summary>
		/// <value>The name of the field used to display a value as a string.</value>
		[MetaTypeProperty("{017AE8F6-B671-4A38-952B-988C09FFD7C0}")]
		public virtual string DisplayColumnValueName {
			get {
				// Unlike ColumnValueName, a cached null or empty value is recomputed here. A
				// lookup column "Owner" whose referenced schema shows "Name" yields "OwnerName";
				// if that schema has no primary display column, the result falls back to "Owner"
				// without throwing.
				if(_isDisplayColumnValueNameInitialized && !string.IsNullOrEmpty(_displayColumnValueName)) {
					return _displayColumnValueName;
				}
				if(!IsLookupType) {
					_displayColumnValueName = Name;
					_isDisplayColumnValueNameInitialized = true;
					return _displayColumnValueName;
				}
				if(ReferenceSchema == null) {
					throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
						"EntitySchemaColumn.Exception.ReferenceSchemaEmpty"), Caption);
				}
				var referencePrimaryDisplayColumn = ReferenceSchema.PrimaryDisplayColumn;
				if(referencePrimaryDisplayColumn == null) {
					_displayColumnValueName = Name;
				} else {
					_displayColumnValueName = Name + referencePrimaryDisplayColumn.Name;
				}
				_isDisplayColumnValueNameInitialized = true;
				return _displayColumnValueName;
			}
			set {
				_displayColumnValueName = value;
				_isDisplayColumnValueNameInitialized = true;
			}
		}

		// These three names are not cached and always follow the current Name: for a column
		// "Owner" they are "OwnerSourceSchemaUId", "OwnerPrimaryImage" and "OwnerPrimaryColor".
		public virtual string SourceSchemaUIdColumnValueName {
			get {
				return Name + "SourceSchemaUId";
			}
		}

		public virtual string PrimaryImageColumnValueName {
			get {
				return Name + "PrimaryImage";
			}
		}

		public virtual string PrimaryColorColumnValueName {
			get {
				return Name + "PrimaryColor";
			}
		}

		/// <summary>
		/// Gets or sets the parent collection of column schems.
		/// </summary>
		/// <value>The collection of column schemes.</value>
		public EntitySchemaColumnCollection ParentCollection { get; set; }

		[MetaTypeProperty("{384621C4-184A-4f95-8C8D-16106A67CAE3}", DefValue = EntitySchemaColumnRequirementType.None)]
		public EntitySchemaColumnRequirementType RequirementType { get; set; }

		// True only when RequirementType is DBLevel; every other requirement type yields false.
		public bool IsDBRequirement {
			get {
				return (RequirementType == EntitySchemaColumnRequirementType.DBLevel);
			}
		}

		[MetaTypeProperty("{9D746581-DC90-4b0a-B32E-5BF6671E3ECE}", DefValue = false)]
		public bool IsVirtual { get; set; }

		public bool IsDBReadOnly { get; set; }

		[MetaTypeProperty("{54725A14-4A1F-4b75-9952-41388C7A7C74}", DefValue = true)]
		public bool IsValueCloneable {
			get {
				return _isValueCloneable;
			}
			set {
				_isValueCloneable = value;
			}
		}

		[MetaTypeProperty("{6150C0CC-29C9-41E7-B660-9BA25A0433EA}", DefValue = false)]
		public bool IsMultiLineText { get; set; }

		[MetaTypeProperty("{A176A943-A751-48FC-8217-92ECDF02BAD8}", DefValue = false)]
		public bool IsSimpleLookup { get; set; }

		[MetaTypeProperty("{DE6AA0FC-9D6A-4567-A1D5-DEAB1CAB4A21}", DefValue = false)]
		public bool IsLocalizable { get; set; }

		// Setting true does not build the index; Index builds it on its next read. Setting false
		// drops an index that was already built.
		[MetaTypeProperty("{16B91F17-56A3-4957-A319-E53E3D6414AF}", DefValue = false)]
		public bool IsIndexed {
			get {
				return _isIndexed;
			}
			set {
				_isIndexed = value;
				if(!_isIndexed && _isIndexInitialized) {
					_index = null;
					_isIndexInitialized = false;
				}
			}
		}

		[MetaTypeProperty("{57d685f1-2de6-4b21-8596-7c144dce3785}", DefValue = false)]
		public bool IsTrackChangesInDB { get; set; }

		// Built once, with the column's UId, an automatic name and one ascending column named
		// after ColumnValueName at build time. Renaming the column later does not rebuild it;
		// toggling IsIndexed off and on does. The result is null while IsIndexed is false.
		public EntitySchemaIndex Index {
			get {
				if(!_isIndexInitialized) {
					if(IsIndexed) {
						_index = new EntitySchemaIndex {
							UId = this.UId,
							IsAutoName = true,
							ParentMetaSchema = ParentMetaSchema
						};
						_index.Columns.Add(new EntitySchemaIndexColumn {
							UId = this.UId,
							Name = ColumnValueName,
							OrderDirection = OrderDirectionStrict.Ascending,
							Column = this
						});
						_isIndexInitialized = true;
					}
				}
				return _index;
			}
		}

		public Type ValueType {
			get {
				return DataValueType.ValueType;
			}
		}

		// For a non-lookup column this is DataValueType.ValueType. For a lookup column it is the
		// DisplayValueType of the referenced schema's primary display column, so a chain of
		// lookups resolves to the last non-lookup type in the chain. If the referenced schema has
		// no primary display column, the getter returns null without caching, and a missing
		// ReferenceSchema throws.
		public Type DisplayValueType {
			get {
				if(_displayValueType == null) {
					if(IsLookupType) {
						if(ReferenceSchema == null) {
							throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core", "EntitySchemaColumn.Exception.UnspecifiedReferenceSchema"));
						}
						if(ReferenceSchema.PrimaryDisplayColumn == null) {
							return null;
						}
						_displayValueType = ReferenceSchema.GetPrimaryDisplayColumn().DisplayValueType;
					} else {
						_displayValueType = DataValueType.ValueType;
					}
				}
				return _displayValueType;
			}
		}

		[MetaTypeProperty("FF574424-5886-44B7-A79D-E42FAA64838C")]
		public EntitySchemaColumnDef DefValue {
			get {
				// The object created here counts for HasDefValue only once its Source is something
				// other than None.
				if(_defValue == null) {
					_defValue = new EntitySchemaColumnDef {
						ParentColumn = this
					};
				}
				return _defValue;
			}
			set {
				// The value must not be null, because its ParentColumn is set at once.
				_defValue = value;
				_defValue.ParentColumn = this;
			}
		}

		// HasDefValue is true for any source except None; HasConstDefValue is true only for a
		// Const source.
		public bool HasDefValue => _defValue != null && _defValue.Source != EntitySchemaColumnDefSource.None;

		public bool HasConstDefValue => _defValue != null && _defValue.Source == EntitySchemaColumnDefSource.Const;

		[MetaTypeProperty("{879C107F-B150-4c13-A67A-7B22FFC97E0C}")]
		public Type ReferenceEnumType { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether indentifier of referenced object is stored
		/// in the field of the current entity.
		/// </summary>
		/// <value><c>true</c> if the indentifier of referenced object is stored in the field of
		/// the current entity, <c>false</c> otherwise.</value>
		[MetaTypeProperty("{EAE08D50-9404-4468-9E2D-457FAAF17AC9}", DefValue = false)]
		public bool IsWeakReference { get; set; }

		[MetaTypeProperty("{E1E0767C-41F0-42ca-97F5-794D8B2CDDDE}", DefValue = false)]
		public bool IsCascade { get; set; }

		[MetaTypeProperty("{EC8F2FEB-BEBC-46C1-A159-346D0ACB3F0C}", DefValue = EntitySchemaColumnUsageType.General,
			IsExtraProperty = true)]
		public EntitySchemaColumnUsageType UsageType { get; set; }

		// The && short-circuits, so ParentSchema is consulted only for inherited columns.
		public bool IsOneToOneInheritedColumn {
			get {
				return IsInherited && ParentSchema.DBInheritanceType == EntitySchemaDBInheritanceType.OneToOneParentAssociation;
			}
		}

		public virtual bool IsSystem { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Determines whether the scheme of the specified column can be written to data storage.
		/// </summary>
		private bool CanWriteColumnValueInfo() {
			// A non-lookup column always writes its names. A lookup column writes them only when
			// it has a reference schema id or a non-empty reference list.
			if(!IsLookupType) {
				return true;
			}
			if(IsLookupType && !GuidUtilities.IsEmpty(ReferenceSchemaUId)) {
				return true;
			}
			return HasReferenceSchemaList;
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// Runs once per metadata value, after the base class has handled it. Names without a
			// case below are left to base.ApplyMetaDataValue alone.
			base.ApplyMetaDataValue(reader);
			switch(reader.CurrentName) {
				case RequirementTypePropertyName:
					RequirementType = reader.GetEnumValue<EntitySchemaColumnRequirementType>();
					break;
				case IsVirtualPropertyName:
					IsVirtual = reader.GetBoolValue();
					break;
				case IsValueCloneablePropertyName:
					IsValueCloneable = reader.GetBoolValue();
					break;
				case IsIndexedPropertyName:
					// Set through the property, so reading false also discards an index that was
					// already built.
					IsIndexed = reader.GetBoolValue();
					break;
				case IsTrackChangesInDBPropertyName:
					IsTrackChangesInDB = reader.GetBoolValue();
					break;
				case ReferenceEnumTypePropertyName:
					// An empty or missing type name leaves ReferenceEnumType unchanged.
					string typeName = reader.GetStringValue();
					if(!string.IsNullOrEmpty(typeName)) {
						// A type name that cannot be resolved, even in the loaded assemblies, leaves
						// null, because Type.GetType without throwOnError returns null.
						ReferenceEnumType = Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies()
							.Select(assembly => assembly.GetType(typeName)).FirstOrDefault(type => type != null);
					}
					break;
				case IsWeakReferencePropertyName:
					IsWeakReference = reader.GetBoolValue();
					break;
				case IsCascadePropertyName:
					IsCascade = reader.GetBoolValue();
					break;
				case UsageTypePropertyName:
					UsageType = reader.GetEnumValue<EntitySchemaColumnUsageType>();
					break;
				case ReferenceSchemaListPropertyName:
					// The ReferenceSchemaList getter creates the list if needed, so the nested
					// items are read into this column's own collection; the DefValue case below
					// works the same way.
					reader.ReadInto();
					ReferenceSchemaList.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case DefValuePropertyName:
					reader.ReadInto();
					DefValue.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ColumnValueNamePropertyName:
					// Values read here mark the caches as valid, but a later change to Name,
					// DataValueType or the reference resets them, and the loaded names are then
					// replaced by derived ones.
					ColumnValueName = reader.GetStringValue();
					break;
				case DisplayColumnValueNamePropertyName:
					DisplayColumnValueName = reader.GetStringValue();
					break;
				case IsMultiLineTextPropertyName:
					IsMultiLineText = reader.GetBoolValue();
					break;
				case IsSimpleLookupPropertyName:
					IsSimpleLookup = reader.GetBoolValue();
					break;
				case IsLocalizablePropertyName:
					IsLocalizable = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		// Requires ParentSchema. A column created in its own parent schema uses the given resource
		// group. Otherwise the group is built from the creating schema's type name, for example
		// TypeName "A.B.Contact" with column "Owner" gives "Contact.Columns.Owner". A type name
		// with no dot gives LastIndexOf -1 and so uses the whole name.
		internal void InitializeSysLocalizableValues(string resourceManagerName, string resourceGroupName,
				bool resetCachedValues = false) {
			var parentSchema = ParentSchema;
			if(CreatedInSchemaUId == parentSchema.UId) {
				InitializeLocalizableValues(null, resourceManagerName, resourceGroupName, resetCachedValues);
			} else {
				var schemaManagerItem = parentSchema.EntitySchemaManager.GetItemByUId(CreatedInSchemaUId);
				var lastDotIndex = schemaManagerItem.TypeName.LastIndexOf('.');
				var schemaName = schemaManagerItem.TypeName.Substring(lastDotIndex + 1);
				InitializeLocalizableValues(null, resourceManagerName, schemaName + ".Columns." + Name, resetCachedValues);
			}
		}

		// Resets only the display name cache, so the next read of DisplayColumnValueName
		// recomputes it from the current referenced schema.
		internal void ClearDisplayColumnValueNameCache() {
			_isDisplayColumnValueNameInitialized = false;
		}

		#endregion

		#region Methods: Public

		// Does nothing when the column is outside a collection or the collection has no parent
		// schema. Otherwise the parent is cast to Schema, which throws if it is not one.
		public override void HandleNameChanging(string oldName) {
			if(ParentCollection == null || ParentCollection.ParentMetaSchema == null) {
				return;
			}
			((Schema)ParentCollection.ParentMetaSchema).RenameLocalizedProperty(oldName, this);
		}

		public override void WriteMetaData(DataWriter writer) {
			// The third argument of each WriteValue call is the same default declared in that
			// property's MetaTypeProperty attribute or field initializer.
			base.WriteMetaData(writer);
			writer.WriteValue(RequirementTypePropertyName, RequirementType, EntitySchemaColumnRequirementType.None);
			writer.WriteValue(IsVirtualPropertyName, IsVirtual, false);
			writer.WriteValue(IsValueCloneablePropertyName, IsValueCloneable, true);
			writer.WriteValue(IsIndexedPropertyName, IsIndexed, false);
			writer.WriteValue(IsTrackChangesInDBPropertyName, IsTrackChangesInDB, false);
			writer.WriteValue(IsSimpleLookupPropertyName, IsSimpleLookup, false);
			writer.WriteValue(IsMultiLineTextPropertyName, IsMultiLineText, false);
			writer.WriteValue(IsLocalizablePropertyName, IsLocalizable, false);
			if(ReferenceEnumType != null) {
				// FullName is stored without the assembly name, so on reading the loaded assemblies
				// are searched when Type.GetType cannot resolve that name.
				writer.WriteValue(ReferenceEnumTypePropertyName, ReferenceEnumType.FullName, string.Empty);
			}
			writer.WriteValue(IsWeakReferencePropertyName, IsWeakReference, false);
			writer.WriteValue(IsCascadePropertyName, IsCascade, false);
			writer.WriteValue(UsageTypePropertyName, UsageType, EntitySchemaColumnUsageType.General);
			// An empty list, or a default whose Source is None, produces no entry at all, matching
			// the nested cases in ApplyMetaDataValue.
			if(HasReferenceSchemaList) {
				writer.WriteStartCollection(ReferenceSchemaListPropertyName);
				_referenceSchemaList.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
			if(HasDefValue) {
				writer.WriteStartObject(DefValuePropertyName);
				_defValue.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			// Reading the names runs their getters, which compute and cache the values.
			// ColumnValueName throws for a lookup column whose ReferenceSchema, or that schema's
			// primary column, is missing.
			if(CanWriteColumnValueInfo()) {
				writer.WriteValue(ColumnValueNamePropertyName, ColumnValueName, Name);
			}
			if(CanWriteColumnValueInfo()) {
				writer.WriteValue(DisplayColumnValueNamePropertyName, DisplayColumnValueName, Name);
			}
		}

		public override object Clone() {
			// Cloning goes through the copy constructor, so the reference list and the default
			// value are rebuilt for the clone.
			return new EntitySchemaColumn(this);
		}

		// While Name is assigned, both CreatedInSchemaUId and ModifiedInSchemaUId equal the parent
		// schema's UId, if there is a parent. The finally block restores only saved values that
		// were non-empty, even when the rename throws. For example, an empty CreatedInSchemaUId
		// under parent P stays P after the call.
		public void SetName(string name) {
			Guid createdInSchemaUId = CreatedInSchemaUId;
			Guid modifiedInSchemaUId = ModifiedInSchemaUId;
			try {
				if(ParentMetaSchema != null) {
					CreatedInSchemaUId = ModifiedInSchemaUId = ParentMetaSchema.UId;
				}
				Name = name;
			} finally {
				if(!GuidUtilities.IsEmpty(createdInSchemaUId)) {
					CreatedInSchemaUId = createdInSchemaUId;
				}
				if(!GuidUtilities.IsEmpty(modifiedInSchemaUId)) {
					ModifiedInSchemaUId = modifiedInSchemaUId;
				}
			}
		}

		#endregion

	}

	#endregion

}
