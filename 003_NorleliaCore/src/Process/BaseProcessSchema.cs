/*
 * Base metadata for a process schema. It holds the run flags, versioning data, parameter mappings
 * and a notification caption parameter, reads and writes them as indexed metadata values, and
 * checks the schema before it runs. Loading calls ApplyMetaDataValue once per value.
 * CompleteApplyingMetaDataValues then loads localizable resources and only after that synchronizes
 * parameters. MaxLoopCount, Mappings and NotificationCaption are created on first access, so
 * readers and the copy constructor always find an instance. Subclasses supply the dependency
 * factory, element list, enabled check and start signals, which Verify, GenerateFlowSchema and the
 * element helpers build on.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Представляет базовую метасхему процесса.
	///</summary>
	[MetaType("B3761B78-3CC7-46FC-9E3D-93489ADACD27")]
	[DesignModeProperty(Name = "IsValid",
		UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = "IJ6")]
	[DesignModeProperty(Name = "ParentSchemaUId", Group = "General", Position = 2,
		ValuesProvider = "ProcessSchemaManagerUIdValuesProvider",
		UsageType = DesignModeUsageType.None, MetaPropertyName = "BK8")]
	[DesignModeProperty(Name = "Mappings", UsageType = DesignModeUsageType.None,
		MetaPropertyName = "BK15")]
	[DesignModeProperty(Name = "Version", Group = "General", Position = 9,
		DefValue = 0, IsReadOnly = true, UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "IJ9")]
	[DesignModeProperty(Name = "EntitySchemaUId", MetaPropertyName = "EntitySchemaUId",
		UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "NotificationCaption", Group = "General", UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "BK37")]
	public abstract class BaseProcessSchema : BaseProcessUserTaskSchema, IParametrizedProcessSchemaElement,
		IProcessElementMetaInfo, IProcessParametersMetaInfo, IMetaItem
	{

		#region Constants: Private

		/// <summary>
		/// Short metadata keys. ApplyMetaDataValue matches them and WriteMetaData writes them, so a
		/// key changed in one place must be changed in both.
		/// </summary>
		private const string IsValidMetaIndex = "IJ6";
		private const string ParentSchemaUIdPropertyName = "BK8";
		private const string MappingsPropertyName = "BK15";
		private const string NotificationCaptionMetaIndex = "BK37";

		/// <summary>
		/// Fixed identifiers, so every caption or notification parameter created by this class
		/// carries the same UId.
		/// </summary>
		private static readonly Guid _captionParameterUId = new Guid("{8B3F29BB-EA14-4ce5-A5C5-293A929B6BA2}");
		private static readonly Guid _notificationCaptionParameterUId = new Guid("{CDD58BE7-2DBA-4A5E-869B-1AD5D6D7513A}");

		#endregion

		#region Constants: Protected

		/// <summary>
		/// Keys shared with subclasses. The internal constants below are property names, not
		/// metadata keys.
		/// </summary>
		protected const string SerializeToDBPropertyName = "IJ1";
		protected const string MaxLoopCountPropertyName = "IJ2";
		protected const string IsLoggingPropertyName = "IJ3";
		protected const string SerializeToMemoryPropertyName = "IJ4";
		protected const string IsActiveVersionName = "IJ7";
		protected const string IsDeliveredName = "IJ8";
		protected const string VersionName = "IJ9";

		#endregion

		#region Constants: Internal

		internal const string IsActiveVersionPropertyName = "IsActiveVersion";
		internal const string IsDeliveredPropertyName = "IsDelivered";
		internal const string VersionPropertyName = "Version";
		internal const string EntitySchemaUIdPropertyName = "EntitySchemaUId";

		#endregion

		#region Fields: Private

		/// <summary>
		/// These initial values match the defaults passed to WriteMetaData for the same keys.
		/// </summary>
		private bool _isLogging = true;
		private bool _isMaxLoopCountInitialized;
		private int _maxLoopCount;
		private bool _serializeToMemory = true;
		private bool _isValid = true;
		private bool _isActiveVersion = true;
		private ProcessSchemaMappingCollection _mappings;
		private ProcessSchemaParameter _notificationCaption;
		/// <summary>
		/// Used as both the value and the default of the notification caption, with Script as its
		/// source.
		/// </summary>
		private readonly string _notificationCaptionDefValue =
			FlowSchemaGeneratorUtilities.GetPropertyValueMacros("Caption");

		#endregion

		#region Constructors: Protected

		protected BaseProcessSchema(ISchemaManager schemaManager) : base(schemaManager) { }

		protected BaseProcessSchema(BaseProcessSchema source)
				: base(source) {
			SerializeToDB = source.SerializeToDB;
			SerializeToMemory = source.SerializeToMemory;
			IsLogging = source.IsLogging;
			MaxLoopCount = source.MaxLoopCount;
			ParentSchemaUId = source.ParentSchemaUId;
			EntitySchemaUId = source.EntitySchemaUId;
			// Copies value and source into this schema's own notification parameter. Reading
			// NotificationCaption creates it if needed, so it is never shared with source.
			ProcessSchemaParameterValue sourceValue = source.NotificationCaption.SourceValue;
			ProcessSchemaParameterValue targetValue = NotificationCaption.SourceValue;
			targetValue.Value = sourceValue.Value;
			targetValue.Source = sourceValue.Source;
			// Mappings are copied only when the source has some. Otherwise _mappings stays null
			// and the getter creates an empty collection on demand.
			if (!CollectionUtilities.IsNullOrEmpty(source.Mappings)) {
				_mappings = new ProcessSchemaMappingCollection(source.Mappings) {
					ParentMetaSchema = this
				};
			}
		}

		#endregion

		#region Properties: Internal

		internal static Guid CaptionParameterUId
		{
			get {
				return _captionParameterUId;
			}
		}

		internal static Guid NotificationCaptionParameterUId
		{
			get {
				return _notificationCaptionParameterUId;
			}
		}

		internal abstract IProcessSchemaDependencyFactory DependencyFactory { get; }

		internal abstract IBaseProcessSchemaElements BaseElements { get; }

		#endregion

		#region Properties: Public

		public override IManager Manager {
			get {
				return SchemaManager;
			}
		}

		/// <summary>
		/// Признак интерпретируемости схемы процесса.
		/// </summary>
		public abstract bool IsInterpretable { get; set; }

		/// <summary>
		/// Признак необходимости сериализации схемы в БД.
		///</summary>
		[MetaTypeProperty("{7D05705B-8916-4A37-AFB4-EF4E609C0FA5}")]
		public virtual bool SerializeToDB { get; set; }

		/// <summary>
		/// Максимальное количество повторений элементов процесса, которые вызывают обработчик.
		///</summary>
		[MetaTypeProperty("{B415CEDD-AC3D-4662-885D-DDAE2F66FC45}")]
		public int MaxLoopCount {
			get {
				// Until a value is set or read, the limit falls back to the engine-wide value for
				// the system connection. It is fetched once and then cached.
				if (!_isMaxLoopCountInitialized) {
					_maxLoopCount = ProcessEngine.GetMaxLoopCount(SystemUserConnection);
					_isMaxLoopCountInitialized = true;
				}
				return _maxLoopCount;
			}
			set {
				// Marking it initialized keeps any explicit value, including 0, from being
				// replaced by the engine default later.
				_maxLoopCount = value;
				_isMaxLoopCountInitialized = true;
			}
		}

		/// <summary>
		/// Признак необходимости ведения трассировки выполнения схемы в лог.
		///</summary>
		[MetaTypeProperty("{D36B8FEC-AA6B-4D75-80CF-7707FA136738}", DefValue = true)]
		public virtual bool IsLogging {
			get {
				return _isLogging;
			}
			set {
				_isLogging = value;
			}
		}

		/// <summary>
		/// Признак необходимости сериализации схемы в текущей сессии.
		///</summary>
		[MetaTypeProperty("{D11A34E5-362F-457B-B146-ECADA3E21295}")]
		public virtual bool SerializeToMemory {
			get {
				return _serializeToMemory;
			}
			set {
				_serializeToMemory = value;
			}
		}

		/// <summary>
		/// Идентификатор ролителя схемы процесса.
		///</summary>
		[MetaTypeProperty("{55B80074-4A72-4657-B3A6-DFDC457CDF94}")]
		public virtual Guid ParentSchemaUId { get; set; }

		/// <summary>
		/// Признак валидности схемы процесса.
		/// </summary>
		[MetaTypeProperty("{0F1CD390-EB61-4356-ABDF-D07440CAAFD4}", DefValue = true)]
		public bool IsValid {
			get {
				return _isValid;
			}
			set {
				_isValid = value;
			}
		}

		/// <summary>
		/// Соответствия параметров объекта и подпроцесса.
		/// </summary>
		[MetaTypeProperty("{987A4561-39F0-41CE-8902-0436B24FD235}")]
		public ProcessSchemaMappingCollection Mappings {
			get {
				// Created lazily with this schema as ParentMetaSchema, so reading metadata into
				// Mappings never meets null.
				return _mappings ?? (_mappings = new ProcessSchemaMappingCollection {
					ParentMetaSchema = this
				});
			}
		}

		/// <summary>
		/// Признак является ли схема процесса активной версией.
		/// </summary>
		[MetaTypeProperty("F51344A7-56E3-4161-9D6F-81EFD2ADF61F", IsUserProperty = true, IsExtraProperty = true,
			DefValue = true)]
		public bool IsActiveVersion {
			get {
				return _isActiveVersion;
			}
			set {
				_isActiveVersion = value;
			}
		}

		/// <summary>
		/// Признак того, что схема поставляемая.
		/// </summary>
		[MetaTypeProperty("76BBA8BC-F795-4D47-8B73-1C8A26E73562")]
		public bool IsDelivered { get; set; }

		/// <summary>
		/// Версия схемы процесса.
		/// </summary>
		[MetaTypeProperty("{0CA3B659-4C55-475D-874E-BDA6EBB3E77D}", DefValue = 0, IsExtraProperty = true)]
		public int Version { get; set; }

		/// <summary>
		/// Имя элемента в соответствии со стандартом BPMN.
		/// </summary>
		public string BpmnElementName {
			get {
				return "CB";
			}
		}

		/// <summary>
		/// Оповещение.
		/// </summary>
		[MetaTypeProperty("{FED6E771-EB47-4631-8F7E-B65C98D4D358}")]
		public ProcessSchemaParameter NotificationCaption {
			get {
				// Lazily built by CreateNotificationCaptionProcessSchemaParameter and kept for the
				// life of the schema.
				return _notificationCaption ?? (_notificationCaption = CreateNotificationCaptionProcessSchemaParameter());
			}
		}

		/// <summary>
		/// Уникальный идентификатор схемы сущности.
		/// </summary>
		[MetaTypeProperty("{8FCA55CF-135F-4177-8A62-58E50B69D629}")]
		public virtual Guid EntitySchemaUId { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds a text-typed parameter owned by this schema. The name is name, then "_", then
		/// CaptionParameterUId in "N" format (32 hex digits, no braces or hyphens). UId,
		/// CreatedInSchemaUId and ModifiedInSchemaUId are set so the parameter counts as created
		/// and modified in this schema.
		/// </summary>
		private ProcessSchemaParameter CreateSchemaParameter(Guid uId, string name, Guid dataValueTypeUId) {
			var dataValueTypeManager = new DataValueTypeManager();
			var result = new ProcessSchemaParameter(dataValueTypeManager.GetInstanceByUId(dataValueTypeUId)) {
				DataValueTypeManager = dataValueTypeManager,
				Name = string.Join("_", name, CaptionParameterUId.ToString("N")),
				UId = uId,
				ParentMetaSchema = this,
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId
			};
			return result;
		}

		/// <summary>
		/// Builds a fresh parameter on each call whose constant value is the schema Caption at that
		/// moment, so later Caption changes do not reach parameters made earlier.
		/// </summary>
		private ProcessSchemaParameter CreateCaptionProcessSchemaParameter() {
			const string name = "Caption";
			ProcessSchemaParameter result = CreateSchemaParameter(CaptionParameterUId, name,
				DataValueType.TextDataValueTypeUId);
			result.PropertyName = name;
			ProcessSchemaParameterValue value = result.SourceValue;
			value.Source = ProcessSchemaParameterValueSource.ConstValue;
			value.Value = Caption;
			return result;
		}

		private ProcessSchemaParameter CreateNotificationCaptionProcessSchemaParameter() {
			ProcessSchemaParameter result = CreateSchemaParameter(NotificationCaptionParameterUId, "NotificationCaption",
				DataValueType.TextDataValueTypeUId);
			// Replaces the composite name from CreateSchemaParameter with the plain name.
			result.Name = "NotificationCaption";
			ProcessSchemaParameterValue value = result.SourceValue;
			value.Source = ProcessSchemaParameterValueSource.Script;
			value.Value = _notificationCaptionDefValue;
			value.DefValue = _notificationCaptionDefValue;
			return result;
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first. Keys matched by no case below are ignored
			// here.
			base.ApplyMetaDataValue(reader);
			string currentName = reader.CurrentName;
			switch (currentName) {
				case SerializeToDBPropertyName: {
						SerializeToDB = reader.GetBoolValue();
						break;
					}
				case MaxLoopCountPropertyName: {
						MaxLoopCount = reader.GetIntValue();
						break;
					}
				case IsLoggingPropertyName: {
						IsLogging = reader.GetBoolValue();
						break;
					}
				case SerializeToMemoryPropertyName: {
						SerializeToMemory = reader.GetBoolValue();
						break;
					}
				case IsValidMetaIndex: {
						IsValid = reader.GetBoolValue();
						break;
					}
				case ParentSchemaUIdPropertyName: {
						ParentSchemaUId = reader.GetGuidValue();
						break;
					}
				// Mappings are a nested block. ReadInto steps into it before the collection reads
				// its items, and ReadOut returns to the schema level so the next key is read in
				// the right place.
				case MappingsPropertyName: {
						reader.ReadInto();
						Mappings.ReadMetaData(reader);
						reader.ReadOut();
						break;
					}
				case IsActiveVersionName: {
						IsActiveVersion = reader.GetBoolValue();
						break;
					}
				case IsDeliveredName: {
						IsDelivered = reader.GetBoolValue();
						break;
					}
				case VersionName: {
						Version = reader.GetIntValue();
						break;
					}
				// Both this key and EntitySchemaUId fill the same property.
				case "BK20":
				case EntitySchemaUIdPropertyName: {
						EntitySchemaUId = reader.GetGuidValue();
						break;
					}
				// Nested the same way as mappings, with ReadInto and ReadOut around the
				// parameter's own reader.
				case NotificationCaptionMetaIndex: {
						reader.ReadInto();
						NotificationCaption.ReadMetaData(reader);
						reader.ReadOut();
						break;
					}
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Resources are loaded before parameters are synchronized, so synchronization sees
			// localized values.
			LoadResources();
			SynchronizeParameters();
		}

		protected virtual void LoadResources() {
			InitializeLocalizableValues();
			LoadLocalizableValues();
		}

		/// <summary>
		/// Returns quietly when there are no invalid elements. Otherwise it joins their names with
		/// ", " ({"Task1", "Gate2"} gives "Task1, Gate2"), puts them into the localized template
		/// and throws ValidateException.
		/// </summary>
		protected virtual void CheckSchemaHasInvalidElements() {
			List<string> invalidElementNames = GetInvalidElementNames();
			if (CollectionUtilities.IsEmpty(invalidElementNames)) {
				return;
			}
			string invalidElementNamesString = string.Join(", ", invalidElementNames);
			string template = new LocalizableString("Norlelia.Core",
				"ProcessEngine.Exception.ProcessSchemaNotValid.Elements");
			string message = string.Format(template, invalidElementNamesString);
			throw new ValidateException(message);
		}

		internal virtual List<string> GetInvalidElementNames(string ownerProcessSchemaName = null) {
			// The base schema reports no invalid elements. Subclasses override this to report
			// theirs.
			return new List<string>();
		}

		internal virtual FlowSchema GenerateFlowSchema(
				IProcessComponentSetStateService stateService = null) {
			// Without an explicit service, the shared flow engine state service from
			// ProcessServiceProvider is used.
			if (stateService == null) {
				stateService = GetFlowEngineStateService();
			}
			// The generated schema is saved through the state service before it is returned.
			FlowSchema result = DependencyFactory.FlowSchemaGenerator.Generate();
			stateService.SaveFlowSchema(result);
			return result;
		}

		internal virtual IProcessComponentSetStateService GetFlowEngineStateService() {
			return ProcessServiceProvider.GetInstance().FlowEngineStateService;
		}

		internal virtual void Verify() {
			// The enabled check comes first. A disabled schema is reported by its Caption, or by
			// Name when Caption has no value, before any element validation runs.
			if (!GetIsEnabled()) {
				throw new ProcessSchemaIsNotEnabledException(Caption.HasValue ? Caption.Value : Name);
			}
			CheckSchemaHasInvalidElements();
		}

		internal virtual IEnumerable<BaseProcessSchemaElement> GetBaseSchemaElements() {
			// The base schema yields only the notification caption parameter. This sequence feeds
			// the dependency factory's ElementsEnumerator and so every element search.
			yield return NotificationCaption;
		}

		internal bool GetHasInvalidElements() {
			return CollectionUtilities.IsNotEmpty(GetInvalidElementNames());
		}

		internal abstract bool GetIsEnabled();
		internal abstract IEnumerable<IProcessSchemaSignalEvent> GetStartSignalsMetaInfo();

		#endregion

		#region Methods: Public

		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			// The parameter's resource group is resourceGroupName joined with its own name by a
			// dot. With group "Resources" that gives "Resources.NotificationCaption".
			NotificationCaption.InitializeLocalizableValues(Storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, NotificationCaption.Name }, "."));
		}

		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool shouldIncludeInherited) {
			base.GetLocalizableValues(values, shouldIncludeInherited);
			NotificationCaption.GetLocalizableValues(values, shouldIncludeInherited);
		}

		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			NotificationCaption.LoadLocalizableValues();
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The third argument is the default for each key. It matches the field initializers, 0
			// and Guid.Empty for Version and the ids, and the engine limit for MaxLoopCount, the
			// same value the getter falls back to.
			writer.WriteValue(SerializeToDBPropertyName, SerializeToDB, false);
			writer.WriteValue(IsLoggingPropertyName, IsLogging, true);
			writer.WriteValue(SerializeToMemoryPropertyName, SerializeToMemory, true);
			writer.WriteValue(IsValidMetaIndex, IsValid, true);
			int defaultMaxLoopCount = ProcessEngine.GetMaxLoopCount(SystemUserConnection);
			writer.WriteValue(MaxLoopCountPropertyName, MaxLoopCount, defaultMaxLoopCount);
			writer.WriteValue(VersionName, Version, 0);
			writer.WriteValue(ParentSchemaUIdPropertyName, ParentSchemaUId, Guid.Empty);
			writer.WriteValue(IsActiveVersionName, IsActiveVersion, true);
			writer.WriteValue(IsDeliveredName, IsDelivered, false);
			writer.WriteValue(EntitySchemaUIdPropertyName, EntitySchemaUId, Guid.Empty);
			// Mappings are always written as a collection, even when empty, matching the nested
			// read in ApplyMetaDataValue.
			writer.WriteStartCollection(MappingsPropertyName);
			Mappings.WriteMetaData(writer);
			writer.WriteFinishCollection();
			// The notification caption is written only when process remindings are enabled.
			// Otherwise it is not stored at all.
			if (GlobalAppSettings.UseProcessRemindings) {
				writer.WriteStartObject(NotificationCaptionMetaIndex);
				NotificationCaption.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public ProcessSchemaParameterCollection ForceGetParameters() {
			// Builds a new collection from Parameters and adds a caption parameter, plus the
			// notification caption when remindings are enabled, so callers see parameters that are
			// not in Parameters itself.
			ProcessSchemaParameterCollection parameters = new ProcessSchemaParameterCollection(Parameters);
			ProcessSchemaParameter captionParameter = CreateCaptionProcessSchemaParameter();
			parameters.Add(captionParameter);
			if (GlobalAppSettings.UseProcessRemindings) {
				parameters.Add(NotificationCaption);
			}
			return parameters;
		}

		public abstract void SynchronizeParameters();

		#endregion
	}
}
