/*
 * Defines one parameter of a process schema: its value type, direction, behaviour flags, source
 * value, referenced entity schema and an optional cloned page schema used for mappings, plus the
 * metadata and resource plumbing that persists them. Most related values are resolved lazily and
 * kept in sync through pairs of a cached field and an "initialized" flag, so setting a UId, a name
 * or an object clears or fills the others. The type, the referenced entity schema and the mapping
 * page schema are looked up through managers reached from the owning process schema or the parent
 * meta schema. WriteMetaData and ApplyMetaDataValue round-trip every property under short keys,
 * and the localizable-value methods bind, collect and load caption, group and source-value
 * resources.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.BusinessModel;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Common.Json;

	#endregion

	// Each designer property is tied by MetaPropertyName to one of the short key constants below,
	// the same keys WriteMetaData and ApplyMetaDataValue use.
	[MetaTypeAttribute("{74770B7D-C782-4118-985D-1B3AB792EF59}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "Data", Position = 3)]
	[DesignModeGroup(Name = "Behaviour", Position = 2)]
	[DesignModeProperty(Name = "Name", IsRequired = true, Position = 1, AllowEditInherited = false)]
	[DesignModeProperty(Name = "Caption", Position = 2, Group = "General", AllowEditInherited = false, ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "SourcePath", Group = "Data", Position = 4,
		MetaPropertyName = SourcePathPropertyName, UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "SourceMetaPath",
		MetaPropertyName = SourceMetaPathPropertyName, UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "TargetPath", Group = "Data", UsageType = DesignModeUsageType.None,
		MetaPropertyName = TargetPathPropertyName, AllowEditInherited = true)]
	[DesignModeProperty(Name = "TargetMetaPath", UsageType = DesignModeUsageType.None,
		MetaPropertyName = TargetMetaPathPropertyName)]
	[DesignModeProperty(Name = "DataValueType", UsageType = DesignModeUsageType.General, Group = "Data",
		ValuesProvider = "DataValueTypeManagerInstanceValuesProvider", IsRequired = true, 
		Position = 3, MetaPropertyName = DataValueTypeUIdPropertyName, AllowEditInherited = false)]
	[DesignModeProperty(Name = "ReferenceSchemaUId", Group = "Data", Position = 5
		, ValuesProvider = "EntitySchemaManagerUIdValuesProvider", UsageType = DesignModeUsageType.General,
		OverrideResources = true, MetaPropertyName = ReferenceSchemaUIdPropertyName, AllowEditInherited = false)]
	[DesignModeProperty(Name = "Direction", Group = "Behaviour", UsageType = DesignModeUsageType.None,
		MetaPropertyName = DirectionPropertyName, IsRequired = true, Position = 6, AllowEditInherited = false)]
	[DesignModeProperty(Name = "IsResult", Group = "Behaviour", UsageType = DesignModeUsageType.General,
		MetaPropertyName = IsResultPropertyName, Position = 7, AllowEditInherited = false)]
	[DesignModeProperty(Name = "IsRequired", Group = "Behaviour", Position = 10,
		MetaPropertyName = IsRequiredPropertyName, AllowEditInherited = false)]
	[DesignModeProperty(Name = "IsValueSerializable", UsageType = DesignModeUsageType.Advanced, Group = "Behaviour", Position = 11,
		MetaPropertyName = IsValueSerializablePropertyName, DefValue = true, AllowEditInherited = false)]
	[DesignModeProperty(Name = "Group", Position = 8,
		MetaPropertyName = GroupPropertyName, AllowEditInherited = false, ValuesProvider = "LocalizableStringProvider",
		Editor = "xtype=localizabletextedit")]
	[DesignModeProperty(Name = "SourceValue", Group = "Data", Position = 9,
		MetaPropertyName = SourceValuePropertyName, AllowEditInherited = true,
		ValuesProvider = "ProcessSchemaParameterValueProvider", UsageType = DesignModeUsageType.General,
		Editor = "xtype=processschemaparametervalueedit;dataProvider=processschemaparametervalueprovider;showMappingWindowAjaxMethodName=ShowMappingWindow;")]
	[DesignModeProperty(Name = "IsPerformer", Group = "Behaviour", MetaPropertyName = IsPerformerPropertyName,
		AllowEditInherited = false)]
	[DesignModeProperty(Name = "IsCopyValue", Group = "Behaviour", MetaPropertyName = IsCopyValuePropertyName,
		AllowEditInherited = false)]
	[DesignModeProperty(Name = "ReferenceSchemaName", UsageType = DesignModeUsageType.General, Group = "Data", Position = 10,
		MetaPropertyName = RefernceSchemaNamePropertyName, AllowEditInherited = false)]
	[DesignModeProperty(Name = "ContainerUId", UsageType = DesignModeUsageType.NuiDesigner)]
	[DesignModeProperty(Name = "Position", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "IsLazy", Group = "Behaviour", UsageType = DesignModeUsageType.General,
		MetaPropertyName = IsLazyPropertyName, Position = 10, AllowEditInherited = false)]
	public class ProcessSchemaParameter : ProcessSchemaBaseElement
	{
		#region Constants: Private

		// Keys under which WriteMetaData stores each property and ApplyMetaDataValue matches it
		// back; changing a value makes metadata written with the old key fall through the switch
		// unread.
		private const string DataValueTypeUIdPropertyName = "L1";
		private const string SourceMetaPathPropertyName = "L2";
		private const string SourcePathPropertyName = "L3";
		private const string TargetMetaPathPropertyName = "L4";
		private const string TargetPathPropertyName = "L5";
		private const string IsRequiredPropertyName = "L6";
		private const string GroupPropertyName = "L7";
		private const string SourceValuePropertyName = "L8";
		private const string ReferenceSchemaUIdPropertyName = "L9";
		private const string IsValueSerializablePropertyName = "L11";
		private const string DirectionPropertyName = "L12";
		private const string IsResultPropertyName = "L13";
		private const string IsPerformerPropertyName = "L14";
		private const string IsCopyValuePropertyName = "L15";
		private const string RefernceSchemaNamePropertyName = "L16";
		private const string IsLazyPropertyName = "IsLazy";

		#endregion

		#region Fields: Private

		// Shared by all instances and built on first read of MetaPathTemplates.
		private static Dictionary<string, string> _metaPathTemplates;
		// Each "initialized" flag lets a cached null mean "looked up, nothing found" instead of
		// "not looked up yet".
		private bool _isMappingSchemaInitialized;
		private ProcessBasedSchema _mappingSchema;
		private bool _isDataValueTypeManagerInitialized;
		private DataValueTypeManager _dataValueTypeManager;
		private Guid _dataValueTypeUId;
		private bool _isDataValueTypeInitialized;
		private DataValueType _dataValueType;
		// New parameters start as Variable until Direction is set.
		private ProcessSchemaParameterDirection _direction = ProcessSchemaParameterDirection.Variable;
		private ProcessSchemaParameterValue _sourceValue;
		private bool _isReferenceSchemaInitialized;
		private EntitySchema _referenceSchema;
		private bool _isReferenceSchemaUIdInitialized;
		private Guid _referenceSchemaUId;
		private string _targetPath;
		private bool _isRequired;
		// True is also the default WriteMetaData passes for this key.
		private bool _isValueSerializable = true;
		private LocalizableString _group;
		private bool _isCopyValue;
		// Starts as an empty string, not null, because the ReferenceSchemaName setter calls Equals
		// on the current value.
		private string _referenceSchemaName = string.Empty;

		#endregion

		#region Constructors: Public

		public ProcessSchemaParameter() {
		}

		// An empty Guid is rejected here; the DataValueType object itself is resolved only when
		// first read.
		public ProcessSchemaParameter(Guid dataValueTypeUId) {
			ValidateUtilities.CheckArgumentEmpty(dataValueTypeUId, "dataValueTypeUId");
			DataValueTypeUId = dataValueTypeUId;
		}

		// Going through the DataValueType setter also fills DataValueTypeUId and marks the type as
		// initialized.
		public ProcessSchemaParameter(DataValueType dataValueType) {
			DataValueType = dataValueType;
		}

		public ProcessSchemaParameter(ProcessSchema processSchema) : base(processSchema) {
		}

		public ProcessSchemaParameter(BaseProcessSchema processSchema) : base(processSchema) {
		}

		// When the container is the source's own process schema, or the source has none, the copy
		// gets an empty container; GetMetaPath treats an empty container like the process schema
		// itself, so no Element segment is added for the copy.
		public ProcessSchemaParameter(ProcessSchemaParameter source) : base(source) {
			if (source.ProcessSchema == null || ContainerUId.Equals(source.ProcessSchema.UId)) {
				ContainerUId = Guid.Empty;
			}
			SourceMetaPath = source.SourceMetaPath;
			SourcePath = source.SourcePath;
			TargetMetaPath = source.TargetMetaPath;
			TargetPath = source.TargetPath;
			// Raw field and flag are copied first, so when the source type is unresolved the
			// DataValueTypeUId setter below sees an equal UId and returns early, keeping the
			// copied flag; when it is resolved, the DataValueType setter assigns it because this
			// object's cached type is still null.
			_isDataValueTypeInitialized = source._isDataValueTypeInitialized;
			_dataValueTypeUId = source._dataValueTypeUId;
			if (source._dataValueType == null) {
				DataValueTypeUId = source._dataValueTypeUId;
			} else {
				DataValueType = source._dataValueType;
			}
			// Caption and group are rebuilt as new LocalizableString instances from the source's,
			// so the copy does not share those objects.
			if (source.Caption != null) {
				Caption = new LocalizableString(source.Caption);
			}
			if (source._group != null) {
				_group = new LocalizableString(source._group);
			}
			// The field is assigned directly and then re-pointed to this parameter, bypassing the
			// SourceValue setter, which would also reset the mapping schema cache and rewrite the
			// process schema's mapping.
			_sourceValue = new ProcessSchemaParameterValue(source.SourceValue);
			SourceValue.ProcessParameter = this;
			// Reading the source's ReferenceSchemaUId can trigger its lazy resolution.
			// ReferenceSchemaName is assigned last; when the source name is non-empty its setter
			// clears the UId set here, so the copy resolves the UId again from the name on first
			// read.
			ReferenceSchemaUId = source.ReferenceSchemaUId;
			IsValueSerializable = source.IsValueSerializable;
			IsRequired = source.IsRequired;
			IsResult = source.IsResult;
			IsPerformer = source.IsPerformer;
			IsCopyValue = source.IsCopyValue;
			ReferenceSchemaName = source.ReferenceSchemaName;
		}

		// Builds a LocalizableString-typed parameter from a schema localizable string; when the
		// source has a value, both the value and display value get it and the source is marked
		// ConstValue.
		public ProcessSchemaParameter(SchemaLocalizableString source) {
			UId = source.UId;
			Name = source.Name;
			if (source.Caption != null) {
				Caption = new LocalizableString(source.Caption.Value);
			}
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			CreatedInPackageId = source.CreatedInPackageId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			DataValueTypeUId = DataValueType.LocalizableStringDataValueTypeUId;
			// Assigned through the setter, so any process mapping targeting this UId is pointed at
			// the new value object.
			SourceValue = new ProcessSchemaParameterValue {
				ProcessParameter = this,
				DataValueTypeUId = DataValueTypeUId,
				ModifiedInSchemaUId = source.ModifiedInSchemaUId
			};
			if (source.Value.HasValue) {
					SourceValue.LocalizableValue = new LocalizableString(source.Value);
					SourceValue.LocalizableDisplayValue = new LocalizableString(source.Value);
					SourceValue.Source = ProcessSchemaParameterValueSource.ConstValue;
			}
		}

#pragma warning disable 618,612

		// The provider argument is ignored; the result is the same as the parameterless
		// constructor.
		public ProcessSchemaParameter(SchemaManagerProvider schemaManagerProvider) {
		}

#pragma warning restore 618,612

		#endregion

		#region Properties: Protected

		// Prefers the owning process schema's manager and otherwise asks the parent meta schema's
		// provider for it by name.
		protected virtual EntitySchemaManager EntitySchemaManager {
			get {
				if (ProcessSchema != null) {
					return ProcessSchema.EntitySchemaManager;
				}
				return (EntitySchemaManager)ParentMetaSchema.SchemaManagerProvider.GetManager("EntitySchemaManager");
			}
		}


		#endregion

		#region Properties: Internal

		// True only when the parameter was created in the base process schema itself; false when
		// there is none.
		internal virtual bool IsDynamic {
			get {
				if (BaseProcessSchema == null) {
					return false;
				}
				return (CreatedInSchemaUId == BaseProcessSchema.UId);
			}
		}

		internal string PropertyName {
			get;
			set;
		}

		#endregion

		#region Properties: Public

		// Doubled braces are literal braces in String.Format, so "[Parameter:{{{0}}}]" formatted
		// with a Guid gives "[Parameter:{" followed by the Guid and "}]", while the Schema
		// templates wrap a plain value such as "false".
		public static Dictionary<string, string> MetaPathTemplates {
			get {
				if (_metaPathTemplates == null) {
					_metaPathTemplates = new Dictionary<string, string> {
						{ "Schema", "[IsSchema:{0}]" },
						{ "OwnerSchema", "[IsOwnerSchema:{0}]" },
						{ "Element", "[Element:{{{0}}}]" },
						{ "Parameter", "[Parameter:{{{0}}}]" },
						{ "EntityColumn", "[EntityColumn:{{{0}}}]" },
						{"PageInstance", "[Schema:{{{0}}}]"}
					};
				}
				return _metaPathTemplates;
			}
		}

		// CheckMappingSchema runs on every read; when it fails the cache is forced to null and
		// marked initialized. Otherwise, after a SourceValue change resets the flag, the page
		// schema whose UId is the source value is fetched from PageSchemaManager, cloned so
		// ApplyProcessMappings edits a copy rather than the instance the manager returned, and
		// then given the process mappings.
		public ProcessBasedSchema MappingSchema {
			get {
				if (!CheckMappingSchema()) {
					_isMappingSchemaInitialized = true;
					_mappingSchema = null;
				}
				if (!_isMappingSchemaInitialized) {
					var pageUId = new Guid(SourceValue.Value);
					IManager manager = ProcessSchema.SchemaManagerProvider.GetManager("PageSchemaManager");
					_mappingSchema = (ProcessBasedSchema)((Schema)manager.GetInstanceByUId(pageUId)).Clone();
					_isMappingSchemaInitialized = true;
					ApplyProcessMappings();
				}
				return _mappingSchema;
			}
			private set {
				_mappingSchema = value;
			}
		}

		// Taken from the owning process schema, or the parent meta schema when it is a
		// BaseProcessSchema; when neither exists the result is null and the flag stays false, so
		// the next read tries again.
		public DataValueTypeManager DataValueTypeManager {
			get {
				if (!_isDataValueTypeManagerInitialized && _dataValueTypeManager == null) {
					BaseProcessSchema baseProcessSchema =  ProcessSchema
						?? ParentMetaSchema as BaseProcessSchema;
					if (baseProcessSchema != null) {
						_dataValueTypeManager = baseProcessSchema.DataValueTypeManager;
						_isDataValueTypeManagerInitialized = true;
					}
				}
				return _dataValueTypeManager;
			}
			set {
				_dataValueTypeManager = value;
				_isDataValueTypeManagerInitialized = true;
			}
		}

		#region Property: DataValueType

		// Setting a different UId drops the cached type so the next DataValueType read resolves it
		// anew; assigning the same UId is a no-op that keeps the cache.
		public Guid DataValueTypeUId {
			get {
				return _dataValueTypeUId;
			}
			set {
				if (_dataValueTypeUId.Equals(value)) {
					return;
				}
				_dataValueTypeUId = value;
				_dataValueType = null;
				_isDataValueTypeInitialized = false;
			}
		}

		// The getter resolves only when the UId is non-empty and a manager is available; otherwise
		// it returns null without setting the flag so a later read can retry. Setting null clears
		// the UId to empty and marks it initialized, so the getter then returns null without a
		// lookup.
		[MetaTypeProperty("{D3044454-0BF5-4CDB-AE10-569A83A388A9}", Manager="DataValueTypeManager")]
		public virtual DataValueType DataValueType {
			get {
				if (!_isDataValueTypeInitialized && _dataValueType == null) {
					if (GuidUtilities.IsNotEmpty(_dataValueTypeUId) && DataValueTypeManager != null) {
						_dataValueType = DataValueTypeManager.GetInstanceByUId(_dataValueTypeUId);
						_isDataValueTypeInitialized = true;
					}
				}
				return _dataValueType;
			}
			set {
				if (_dataValueType != null && _dataValueType.Equals(value)) {
					return;
				}
				_dataValueType = value;
				_dataValueTypeUId = _dataValueType == null ? Guid.Empty : _dataValueType.UId;
				_isDataValueTypeInitialized = true;
			}
		}
		#endregion

		#region Property: Direction

		[MetaTypeProperty("{A4FD07A5-8FAF-4ECA-8652-9867997AC93D}")]
		public ProcessSchemaParameterDirection Direction {
			get {
				return _direction;
			}
			set {
				_direction = value;
			}
		}
		#endregion

		#region Property: IsResult
		[MetaTypeProperty("{41379D70-D4CC-492C-A163-46C632A7F520}")]
		public bool IsResult {
			get; set;
		}
		#endregion

		#region Property: IsPerformer
		[MetaTypeProperty("{9517A1DC-977E-49F9-B21D-5CC7513881BD}")]
		public bool IsPerformer {
			get; set;
		}
		#endregion

		#region Property: SourceMetaPath
		[MetaTypeProperty("{CEE76E70-8BBD-4954-AE6D-DB1EF280AF29}")]
		public string SourceMetaPath {
			get; set;
		}
		#endregion

		#region Property: SourcePath
		[MetaTypeProperty("{6218DAC3-303A-467A-92CC-3CDCE23FFA57}")]
		public string SourcePath {
			get; set;
		}

		#endregion

		#region Property: SourceValue

		// The getter never returns null: the first read creates an empty value bound to this
		// parameter. The setter needs a non-null value, resets the mapping schema cache so
		// MappingSchema reloads, and points the process mapping that targets this parameter at the
		// same value object.
		[MetaTypeProperty("{7A9FDFD7-9C7A-4882-86AF-BC5553347B4E}")]
		public ProcessSchemaParameterValue SourceValue {
			get {
				var result = _sourceValue;
				if (result == null) {
					result = _sourceValue = new ProcessSchemaParameterValue { ProcessParameter = this };
				}
				return result;
			}
			set {
				_sourceValue = value;
				_sourceValue.ProcessParameter = this;
				_isMappingSchemaInitialized = false;
				if (ProcessSchema != null) {
					ProcessSchemaMapping mapping = ProcessSchema.Mappings.FindByTargetUId(UId);
					if (mapping != null) {
						mapping.Source = _sourceValue;
					}
				}
			}
		}

		#endregion

		#region Property: ReferenceSchema

		// Until a lookup succeeds, every read calls InitializeReferenceSchema again. The setter
		// keeps UId and name in step with the object and marks both as initialized.
		public EntitySchema ReferenceSchema {
			get {
				if (!_isReferenceSchemaInitialized) {
					InitializeReferenceSchema();
				}
				return _referenceSchema;
			}
			set {
				if (_referenceSchema == value) {
					return;
				}
				_referenceSchema = value;
				if (_referenceSchema != null) {
					_referenceSchemaUId = _referenceSchema.UId;
					_referenceSchemaName = _referenceSchema.Name;
				} else {
					_referenceSchemaUId = Guid.Empty;
					_referenceSchemaName = string.Empty;
				}
				_isReferenceSchemaUIdInitialized = true;
				_isReferenceSchemaInitialized = true;
			}
		}

		#endregion

		#region Property: ReferenceSchemaUId

		// On first read the UId is resolved from the manager item found by UId or name, then
		// CreateVirtualSchema runs; if no item is found the flag stays false and each read repeats
		// this. The setter assigns the field before CreateVirtualSchema because that method reads
		// the field, then drops the object and name so the next ReferenceSchema read looks up the
		// new UId.
		public Guid ReferenceSchemaUId {
			get {
				if (!_isReferenceSchemaUIdInitialized) {
					InitializeReferenceSchemaUId();
					CreateVirtualSchema();
				}
				return _referenceSchemaUId;
			}
			set {
				if (_referenceSchemaUId.Equals(value)) {
					return;
				}
				_referenceSchemaUId = value;
				CreateVirtualSchema();
				_referenceSchema = null;
				_referenceSchemaName = string.Empty;
				_isReferenceSchemaUIdInitialized = true;
				_isReferenceSchemaInitialized = false;
			}
		}
		#endregion

		#region Property: TargetMetaPath
		[MetaTypeProperty("{00932904-B3A9-4ED3-ADA2-5CF9F88F231F}")]
		public string TargetMetaPath
		{
			get; set;
		}
		#endregion

		#region Property: TargetPath
		[MetaTypeProperty("{F30B8665-2C0A-4F45-B6C5-A3D0D0D274A0}")]
		public string TargetPath
		{
			get
			{
				return _targetPath;
			}
			set
			{
				_targetPath = value;
			}
		}
		#endregion

		#region Property: IsRequired
		[MetaTypeProperty("{B927F882-80D5-4814-95F6-220C570D2A7E}")]
		public bool IsRequired
		{
			get
			{
				return _isRequired;
			}
			set
			{
				_isRequired = value;
			}
		}
		#endregion

		#region Property: IsValueSerializable
		[MetaTypeProperty("{044310E5-1FDA-477D-BCE0-71DE9CD4839A}")]
		public bool IsValueSerializable
		{
			get
			{
				return _isValueSerializable;
			}
			set
			{
				_isValueSerializable = value;
			}
		}

		#endregion

		#region Property: IsCopyValue
		[MetaTypeProperty("{276260DC-2F86-4EA7-BB88-B7A71C44A594}")]
		public bool IsCopyValue {
			get {
				return _isCopyValue;
			}
			set {
				_isCopyValue = value;
			}
		}
		#endregion

		#region Property: Group

		[MetaTypeProperty("{AB4E73A4-3FF9-4E0A-AE90-F3FDCB0FE43D}")]
		public LocalizableString Group {
			get {
				return _group ?? (_group = new LocalizableString());
			}
			set {
				_group = LocalizableString.Merge(_group, value);
			}
		}
		#endregion

		#region Property: ReferenceSchemaName
		// A new name clears the UId and both flags, so the next ReferenceSchemaUId read finds the
		// schema by name, since InitializeReferenceSchemaUId uses the name only when the UId is
		// empty.
		public string ReferenceSchemaName {
			get {
				return _referenceSchemaName;
			}
			set {
				if (_referenceSchemaName.Equals(value)) {
					return;
				}
				_referenceSchemaName = value;
				_referenceSchema = null;
				_referenceSchemaUId = Guid.Empty;
				_isReferenceSchemaUIdInitialized = false;
				_isReferenceSchemaInitialized = false;
			}
		}
		#endregion

		#region Property: IsLazy
		[MetaTypeProperty("{78E9E948-B10B-4BA5-8F4D-55DBBFF1A198}")]
		public bool IsLazy {
			get; set;
		}
		#endregion

		#endregion

		#region Methods: Private

		// True only for a Lookup parameter that references one particular entity schema UId and
		// has a constant source holding a non-empty Guid. Null and format checks come before new
		// Guid so a non-Guid value returns false instead of throwing.
		private bool CheckMappingSchema() {
			if (DataValueType == null) {
				return false;
			}
			if (DataValueType.Name != "Lookup") {
				return false;
			}
			if (!ReferenceSchemaUId.Equals(new Guid("78c51e00-4ed6-43d1-be52-5db27687202f"))) {
				return false;
			}
			if (SourceValue.Source != ProcessSchemaParameterValueSource.ConstValue) {
				return false;
			}
			if (SourceValue.Value == null || !StringUtilities.IsValidGuid(SourceValue.Value)) {
				return false;
			}
			if (new Guid(SourceValue.Value).Equals(Guid.Empty)) {
				return false;
			}
			return true;
		}

		// Returns the already loaded instance when there is one; otherwise loads the schema from
		// metadata in the package of the owner schema, or of the process schema when there is no
		// owner, as the system user. Any exception from that load yields null.
		private EntitySchema FindReferenceSchema(EntitySchemaManager entitySchemaManager,
			ISchemaManagerItem<EntitySchema> schemaManagerItem) {
			if (schemaManagerItem == null) {
				return null;
			}
			if (schemaManagerItem.SafeInstance != null) {
				return schemaManagerItem.SafeInstance;
			}
			Guid packageUId = ProcessSchema.OwnerSchema == null
				? ProcessSchema.PackageUId 
				: ProcessSchema.OwnerSchema.PackageUId;
			UserConnection userConnection = entitySchemaManager.SchemaManagerProvider.AppConnection.SystemUserConnection;
			Guid schemaUId = GetParentEntitySchemaUId(schemaManagerItem);
			try {
				return entitySchemaManager.FindInstanceFromMetaDataByPackageUId(schemaUId, packageUId, userConnection);
			} catch {
				return null;
			}
		}

		// For an item that extends its parent, the parent's UId is the one loaded.
		private Guid GetParentEntitySchemaUId(ISchemaManagerItem<EntitySchema> schemaManagerItem) {
			if (!schemaManagerItem.ExtendParent) {
				return schemaManagerItem.UId;
			}
			return schemaManagerItem.ParentUId;
		}

		// Metadata-serialized parameters go through the manager item and FindReferenceSchema;
		// others ask the manager for the instance directly. Null when no manager is available.
		private EntitySchema FindReferenceSchemaByUId(Guid referenceSchemaUId) {
			EntitySchemaManager entitySchemaManager = EntitySchemaManager;
			if (entitySchemaManager == null) {
				return null;
			}
			if (IsSerializedFromMetaData) {
				ISchemaManagerItem<EntitySchema> schemaManagerItem = entitySchemaManager.FindItemByUId(referenceSchemaUId);
				return FindReferenceSchema(entitySchemaManager, schemaManagerItem);
			}
			return entitySchemaManager.FindInstanceByUId(referenceSchemaUId);
		}

		private EntitySchema FindReferenceSchemaByName(string referenceSchemaName) {
			EntitySchemaManager entitySchemaManager = EntitySchemaManager;
			if (entitySchemaManager == null) {
				return null;
			}
			if (IsSerializedFromMetaData) {
				ISchemaManagerItem<EntitySchema> schemaManagerItem = entitySchemaManager.FindItemByName(referenceSchemaName);
				return FindReferenceSchema(entitySchemaManager, schemaManagerItem);
			}
			return entitySchemaManager.FindInstanceByName(referenceSchemaName);
		}
		// Item lookups serve InitializeReferenceSchemaUId, which needs only the item's UId and
		// name, not a loaded schema.
		private ISchemaManagerItem<EntitySchema> FindReferenceSchemaItem(Guid referenceSchemaUId) {
			EntitySchemaManager entitySchemaManager = EntitySchemaManager;
			if (entitySchemaManager == null) {
				return null;
			}
			return entitySchemaManager.FindItemByUId(referenceSchemaUId);
		}

		private ISchemaManagerItem<EntitySchema> FindReferenceSchemaItem(string referenceSchemaName) {
			EntitySchemaManager entitySchemaManager = EntitySchemaManager;
			if (entitySchemaManager == null) {
				return null;
			}
			return entitySchemaManager.FindItemByName(referenceSchemaName);
		}

		// Must be called only after _mappingSchema is set. For each mapping of the owning process,
		// the page's events process parameter with the mapping's target UId gets its own copy of
		// the mapping source; mappings whose target is not on the page are skipped.
		private void ApplyProcessMappings() {
			if (_mappingSchema == null) {
				throw new NullOrEmptyException();
			}
			if (_mappingSchema.EventsProcessSchema == null) {
				return;
			}
			ProcessSchemaParameterCollection mappingParameters = _mappingSchema.EventsProcessSchema.Parameters;
			foreach (ProcessSchemaMapping mapping in ProcessSchema.Mappings) {
				ProcessSchemaParameter parameter = mappingParameters.FindByUId(mapping.TargetUId);
				if (parameter != null) {
					parameter.SourceValue = new ProcessSchemaParameterValue(mapping.Source) {
						ProcessParameter = parameter
					};
				}
			}
		}

		// UId wins over name. On success an extending schema is stored under its parent's UId; on
		// failure nothing changes, so the next ReferenceSchema read retries.
		private void InitializeReferenceSchema() {
			if (!GuidUtilities.IsEmpty(_referenceSchemaUId)) {
				_referenceSchema = FindReferenceSchemaByUId(_referenceSchemaUId);
			} else if (!string.IsNullOrEmpty(_referenceSchemaName)) {
				_referenceSchema = FindReferenceSchemaByName(_referenceSchemaName);
			}
			if (_referenceSchema != null) {
				_referenceSchemaUId = _referenceSchema.ExtendParent ? _referenceSchema.ParentSchemaUId : _referenceSchema.UId;
				_referenceSchemaName = _referenceSchema.Name;
				_isReferenceSchemaInitialized = true;
				_isReferenceSchemaUIdInitialized = true;
			}
		}

		private bool GetIsFormulaValue() {
			ProcessSchemaParameterValue value = SourceValue;
			if (value == null) {
				return false;
			}
			if (value.IsFormula) {
				return true;
			}
			return false;
		}

		// Text, localizable string, localizable parameter list and entity column mapping types
		// carry a localizable source value.
		private bool GetIsLocalizableValueType() {
			DataValueType valueType = DataValueType;
			return valueType is TextDataValueType || valueType is LocalizableStringDataValueType ||
					valueType is LocalizableParameterValuesListDataValueType || valueType is EntityColumnMappingCollectionDataValueType;
		}

		// Narrower than GetIsLocalizableValueType: complex localizable types and formula values
		// are excluded, so GetLocalizableValues skips their LocalizableValue but still adds the
		// display value.
		private bool GetShouldIncludeLocalizableValue() {
			return GetIsLocalizableValueType() && !DataValueType.GetIsComplexLocalizableValueType(DataValueType.UId)
				&& !GetIsFormulaValue();
		}

		#endregion

		#region Methods: Protected

		// Called with the reader on one property; the base class handles its own keys first and
		// unknown keys fall through. Because the ReferenceSchemaName setter clears the UId, when
		// both keys appear the one read last decides how the schema is looked up.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string propertyName = reader.CurrentName;
			switch (propertyName) {
				case DataValueTypeUIdPropertyName:
					DataValueTypeUId = reader.GetGuidValue();
					break;
				case SourceMetaPathPropertyName:
					SourceMetaPath = reader.GetStringValue();
					break;
				case SourcePathPropertyName:
					SourcePath = reader.GetStringValue();
					break;
				case SourceValuePropertyName:
					// ReadInto and ReadOut bracket the nested object so SourceValue reads only its
					// own properties.
					reader.ReadInto();
					SourceValue.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case TargetMetaPathPropertyName:
					TargetMetaPath = reader.GetStringValue();
					break;
				case TargetPathPropertyName:
					TargetPath = reader.GetStringValue();
					break;
				case IsRequiredPropertyName:
					IsRequired = reader.GetBoolValue();
					break;
				case ReferenceSchemaUIdPropertyName:
					ReferenceSchemaUId = reader.GetGuidValue();
					break;
				case IsValueSerializablePropertyName:
					IsValueSerializable = reader.GetBoolValue();
					break;
				case IsResultPropertyName:
					IsResult = reader.GetBoolValue();
					break;
				case IsPerformerPropertyName:
					IsPerformer = reader.GetBoolValue();
					break;
				case IsCopyValuePropertyName:
					IsCopyValue = reader.GetBoolValue();
					break;
				case RefernceSchemaNamePropertyName:
					ReferenceSchemaName = reader.GetStringValue();
					break;
				case IsLazyPropertyName:
					IsLazy = reader.GetBoolValue();
					break;
			}
		}

		// When the schema object is already initialized its own UId is taken as is. Otherwise the
		// manager item is found by UId, or by name when the UId is empty, and an extending item is
		// recorded under its ParentUId.
		protected virtual void InitializeReferenceSchemaUId() {
			if (_isReferenceSchemaInitialized) {
				_referenceSchemaUId = _referenceSchema.UId;
				return;
			}
			ISchemaManagerItem<EntitySchema> schemaManagerItem = null;
			if (!GuidUtilities.IsEmpty(_referenceSchemaUId)) {
				schemaManagerItem = FindReferenceSchemaItem(_referenceSchemaUId);
			} else if (!string.IsNullOrEmpty(_referenceSchemaName)) {
				schemaManagerItem = FindReferenceSchemaItem(_referenceSchemaName);
			}
			if (schemaManagerItem != null) {
				_referenceSchemaUId = schemaManagerItem.ExtendParent ? schemaManagerItem.ParentUId : schemaManagerItem.UId;
				_referenceSchemaName = schemaManagerItem.Name;
				_isReferenceSchemaUIdInitialized = true;
			}
		}

		// Caption and Group are bound to resource names formed by appending "Caption" or "Group"
		// to the group name with a dot. The value resource is bound only for localizable or
		// metadata-text types, while ResourceItemName and the display value are always set.
		protected internal override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName) {
			if (Caption == null) {
				Caption = new LocalizableString();
			}
			if (Group == null) {
				Group = new LocalizableString();
			}
			Caption.SetResourceInfo(storage, resourceManagerName, 
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), false);
			Group.SetResourceInfo(storage, resourceManagerName, 
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Group", "."), false);
			if (SourceValue == null) {
				return;
			}
			string resourceItemName = StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Value", ".");
			if (GetIsLocalizableValueType() || DataValueTypeUId == DataValueType.MetaDataTextDataValueTypeUId) {
				SourceValue.LocalizableValue.SetResourceInfo(storage, resourceManagerName, resourceItemName, false);
			}
			SourceValue.ResourceItemName = resourceItemName;
			SourceValue.LocalizableDisplayValue.SetResourceInfo(storage, resourceManagerName, 
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "DisplayValue", "."), false);
			if (SourceValue.LocalizableCollectionValue != null) {
				SourceValue.LocalizableCollectionValue.InitializeLocalizableValues(storage, resourceManagerName,
					resourceItemName, false);
			}
		}


		// Caption and group are added only for non-inherited parameters unless includeInherited is
		// set; source-value parts are added either way.
		protected internal override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			if (!IsInherited | includeInherited) {
				if (Caption != null) {
					values.Add(Caption);
				}
				if (Group != null) {
					values.Add(Group);
				}
			}
			if (SourceValue == null) {
				return;
			}
			if (GetShouldIncludeLocalizableValue()) {
				values.Add(SourceValue.LocalizableValue);
			}
			values.Add(SourceValue.LocalizableDisplayValue);
			if (SourceValue.LocalizableCollectionValue != null) {
				SourceValue.LocalizableCollectionValue.GetLocalizableValues(values);
			}
		}

		// The value is loaded under the same type condition InitializeLocalizableValues used to
		// bind it.
		protected internal override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			if (Group != null) {
				Group.LoadCultureValues();
			}
			if (SourceValue == null) {
				return;
			}
			if (GetIsLocalizableValueType() || DataValueTypeUId == DataValueType.MetaDataTextDataValueTypeUId) {
				SourceValue.LocalizableValue.LoadCultureValues();
			}
			SourceValue.LocalizableDisplayValue.LoadCultureValues();
			if (SourceValue.LocalizableCollectionValue != null) {
				SourceValue.LocalizableCollectionValue.LoadLocalizableValues();
			}
		}

		#endregion

		#region Methods: Internal

		// Acts only for an entity-collection parameter with a reference schema UId and a non-empty
		// constant source; that source is read as JSON describing the schema and handed to the
		// process schema's entity manager. The owning process schema must be set on that path.
		protected internal void CreateVirtualSchema() {
			var sourceValue = SourceValue;
			if (DataValueTypeUId != DataValueType.EntityCollectionDataValueTypeUId
				|| GuidUtilities.IsEmpty(_referenceSchemaUId)
				|| sourceValue.Source != ProcessSchemaParameterValueSource.ConstValue
				|| StringUtilities.IsNullOrEmpty(sourceValue.Value)) {
				return;
			}
			var schemaManagerItemData = Json.Deserialize<EntitySchemaProcessData>(sourceValue.Value);
			this.ProcessSchema.EntitySchemaManager.ForceGetSchema(schemaManagerItemData, false);
		}
		#endregion

		#region Methods: Public

		// Base properties are written first; SourceValue is always written as a nested object.
		// Reading ReferenceSchemaUId here can trigger its lazy resolution.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(DataValueTypeUIdPropertyName, DataValueTypeUId, Guid.Empty);
			writer.WriteStartObject(SourceValuePropertyName);
			SourceValue.WriteMetaData(writer);
			writer.WriteFinishObject();
			writer.WriteValue(SourceMetaPathPropertyName, SourceMetaPath, null);
			writer.WriteValue(SourcePathPropertyName, SourcePath, null);
			writer.WriteValue(TargetMetaPathPropertyName, TargetMetaPath, null);
			writer.WriteValue(TargetPathPropertyName, TargetPath, null);
			writer.WriteValue(IsRequiredPropertyName, IsRequired, false);
			writer.WriteValue(ReferenceSchemaUIdPropertyName, ReferenceSchemaUId, Guid.Empty);
			writer.WriteValue(IsValueSerializablePropertyName, IsValueSerializable, true);
			writer.WriteValue(IsResultPropertyName, IsResult, false);
			writer.WriteValue(IsPerformerPropertyName, IsPerformer, false);
			writer.WriteValue(IsCopyValuePropertyName, IsCopyValue, false);
			writer.WriteValue(RefernceSchemaNamePropertyName, ReferenceSchemaName, string.Empty);
			writer.WriteValue(IsLazyPropertyName, IsLazy, false);
		}

		public override object Clone() {
			return new ProcessSchemaParameter(this);
		}

		// Caption, direction, paths and IsLazy are not compared, and groups are compared only when
		// both have a value.
		public override bool Equals(object obj) {
			var parameter = obj as ProcessSchemaParameter;
			if (parameter == null) {
				return false;
			}
			if (!UId.Equals(parameter.UId)) {
				return false;
			}
			if (string.CompareOrdinal(Name, parameter.Name) != 0) {
				return false;
			}
			if (IsRequired != parameter.IsRequired) {
				return false;
			}
			if (IsResult != parameter.IsResult) {
				return false;
			}
			if (IsPerformer != parameter.IsPerformer) {
				return false;
			}
			if (IsValueSerializable != parameter.IsValueSerializable) {
				return false;
			}
			if (IsCopyValue != parameter.IsCopyValue) {
				return false;
			}
			if (Group.HasValue && parameter.Group.HasValue && !String.Equals(Group.Value, parameter.Group.Value)) {
				return false;
			}
			if (!(DataValueType.Equals(parameter.DataValueType))) {
				return false;
			}
			if (!ReferenceSchemaName.Equals(parameter.ReferenceSchemaName))
				return false;
			if (!ReferenceSchemaUId.Equals(parameter.ReferenceSchemaUId)) {
				return false;
			}
			if (!SourceValue.Equals(parameter.SourceValue)) {
				return false;
			}
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		// Always starts with "[IsOwnerSchema:false].[IsSchema:false]."; a parameter with no
		// container, or whose container is the process schema, adds "[Parameter:{uid}]", otherwise
		// "[Element:{container}].[Parameter:{uid}]". With an empty container the || stops before
		// ProcessSchema is read.
		public string GetMetaPath() {
			string schemaMetaPath = StringUtilities.ConcatIfNotEmpty(new[] {
				string.Format(MetaPathTemplates["OwnerSchema"], "false"),
				string.Format(MetaPathTemplates["Schema"], "false")
			}, ".");
			schemaMetaPath += ".";
			if (Guid.Empty.Equals(ContainerUId) || ContainerUId.Equals(ProcessSchema.UId)) {
				return schemaMetaPath + string.Format(MetaPathTemplates["Parameter"], UId);
			}
			return schemaMetaPath + StringUtilities.ConcatIfNotEmpty(new[] {
				string.Format(MetaPathTemplates["Element"], ContainerUId),
				string.Format(MetaPathTemplates["Parameter"], UId)
			}, ".");
		}

		#endregion
	}
}
