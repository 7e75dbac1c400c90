/*
 * Defines a process start event that fires on a signal, either a named signal or an entity change,
 * and keeps its settings in schema metadata. Constructors set defaults, copy every setting from
 * another instance for Clone, or bind the event to an owning process schema, and each ends by
 * setting the BPMN element name. WriteMetaData and ApplyMetaDataValue form a pair: WriteMetaData
 * writes values under short keys, measured against defaults, and ApplyMetaDataValue reads them
 * back by key. Entity filter text is kept both as a plain string and as a localizable value, and
 * the plain string wins when set. A result parameter for the record id is added to the schema's
 * parameters.
 */
namespace Norlelia.Core.Process
{

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	// Signal is the only designer property placed in the Behaviour group; the entity-related
	// properties are declared with UsageType None, and Name has no metadata key of its own here.
	[MetaType("{D31900DC-7609-40F4-A772-C4DBC6F2F273}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "StartSignal", DefCaptionPrefix = "")]
	[DesignModeGroup(Name = "Behaviour", Position = 3)]
	[DesignModeProperty(Name = "Signal", MetaPropertyName = SignalMetaPropertyName,
			UsageType = DesignModeUsageType.General, DefValue = "", IsRequired = false, Position = 1, Group = "Behaviour")]
	[DesignModeProperty(Name = "Name", IsRequired = true, Position = 2)]
	[DesignModeProperty(Name = "WaitingRandomSignal", MetaPropertyName = WaitingRandomSignalMetaPropertyName,
		UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "WaitingEntitySignal", MetaPropertyName = WaitingEntitySignalMetaPropertyName,
		UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "EntitySignal", MetaPropertyName = EntitySignalMetaPropertyName,
		UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "HasEntityFilters", MetaPropertyName = HasEntityFiltersMetaPropertyName,
		UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "HasEntityColumnChange", MetaPropertyName = HasEntityColumnChangeMetaPropertyName,
		UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "NewEntityChangedColumns", MetaPropertyName = NewEntityChangedColumnsMetaPropertyName,
		UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "EntityFilters", MetaPropertyName = EntityFiltersMetaPropertyName,
		UsageType = DesignModeUsageType.None)]

	public class ProcessSchemaStartSignalEvent : ProcessSchemaStartEvent, IProcessSchemaSignalEvent
	{

		#region Constants: Private

		// Short keys under which WriteMetaData stores each property and ApplyMetaDataValue matches
		// it; changing one breaks reading metadata already written with the old key.
		private const string SignalMetaPropertyName = "DZ1";

		private const string WaitingRandomSignalMetaPropertyName = "DZ2";

		private const string WaitingEntitySignalMetaPropertyName = "DZ3";

		internal const string EntitySignalMetaPropertyName = "DZ5";

		private const string HasEntityFiltersMetaPropertyName = "DZ8";

		// Only read, never written: WriteMetaData stores the changed columns under
		// NewEntityChangedColumnsMetaPropertyName instead.
		private const string EntityChangedColumnsMetaPropertyName = "DZ10";

		private const string HasEntityColumnChangeMetaPropertyName = "DZ11";

		private const string NewEntityChangedColumnsMetaPropertyName = "DZ12";

		private const string EntityFiltersMetaPropertyName = "DZ13";

		#endregion

		#region Fields: Private

		private Guid _entitySchemaUId;

		private Collection<string> _entityChangedColumns;

		private LocalizableString _localizableEntityFilters;

		// Fixed UId given to the record-id parameter, so InitializeSchemaParameters finds and
		// reuses the same parameter rather than adding a duplicate.
		private readonly Guid _recordIdParameterUId = Guid.Parse("3FE57C7C-B975-42E9-9F28-DBAB45D84DB8");

		// Explicit filter text; while null, EntityFilters falls back to the localizable value.
		private string _entityFilters;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessSchemaStartSignalEvent"/> class.
		/// </summary>
		public ProcessSchemaStartSignalEvent() {
			// The same three defaults are set in the schema-bound constructor, and WriteMetaData
			// uses matching defaults for WaitingRandomSignal and EntitySignal.
			WaitingRandomSignal = true;
			HasEntityColumnChange = false;
			EntitySignal = EntityChangeType.Inserted;
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessSchemaStartSignalEvent"/> class based on another schema start signal event.
		/// </summary>
		/// <param name="source">Source schema start signal event.</param>
		public ProcessSchemaStartSignalEvent(ProcessSchemaStartSignalEvent source) : base (source) {
			Signal = source.Signal;
			WaitingRandomSignal = source.WaitingRandomSignal;
			WaitingEntitySignal = source.WaitingEntitySignal;
			EntitySignal = source.EntitySignal;
			Entity = source.Entity;
			HasEntityColumnChange = source.HasEntityColumnChange;
			HasEntityFilters = source.HasEntityFilters;
			// The setter merges with the current field, which is still null here, so the copy gets
			// its own LocalizableString built from the source's.
			LocalizableEntityFilters = new LocalizableString(source.LocalizableEntityFilters);
			// Reads the source's resolved text, so when that text is not null the copy stores it
			// as explicit text and no longer falls back to its own localizable value.
			EntityFilters = source.EntityFilters;
			// The changed-column collection is copied from the source, so editing it on one
			// instance does not affect the other.
			EntityChangedColumns = new Collection<string>(new List<string>(source.EntityChangedColumns));
			Initialize();
		}

		public ProcessSchemaStartSignalEvent(ProcessSchema processSchema) : base(processSchema) {
			WaitingRandomSignal = true;
			HasEntityColumnChange = false;
			EntitySignal = EntityChangeType.Inserted;
			Initialize();
		}

		// The chained constructor has already called Initialize; the second call sets the same
		// element name again, so the repeat changes nothing.
		public ProcessSchemaStartSignalEvent(ProcessSchema processSchema, bool isInterrupting) : this(processSchema) {
			IsInterrupting = isInterrupting;
			Initialize();
		}

		#endregion

		#region Properties: Public

		[MetaTypeProperty("{077495EE-F29C-4598-940D-87B0A2587079}")]
		public override Guid EntitySchemaUId {
            get {
				return _entitySchemaUId;
			}
			// Assigning the current value returns at once. Otherwise, once any parameter exists,
			// the record-id parameter's reference schema is kept in step, so this path relies on
			// that parameter being present whenever Parameters is not empty.
			set {
				if (_entitySchemaUId == value) {
					return;
				}
				_entitySchemaUId = value;
				if (Parameters.Count > 0) {
					Parameters.GetByName(RecordIdParameterName).SourceValue.ReferenceSchemaUId = _entitySchemaUId;
				}
			}
		}

		[MetaTypeProperty("{DD887CF4-077D-4893-AC87-DAEA985BA82F}")]
		public string Signal {
			get {
				return Condition;
			}
			set {
				Condition = value;
			}
		}

		[MetaTypeProperty("{29BB55C3-CD74-4FCC-A080-83B45D6CC02B}")]
		public bool WaitingRandomSignal { get; set; }

		[MetaTypeProperty("{762B6526-D1F7-4387-A611-4A611C25A4F5}")]
		public bool WaitingEntitySignal { get; set; }

		[MetaTypeProperty("{98FB9D93-A518-41C4-B00D-9FF546C61B7D}")]
		public EntityChangeType EntitySignal { get; set; }

		[MetaTypeProperty("{45227D45-BFBD-4E78-8D2D-93EDE51DAFFA}")]
		public string Entity { get; set; }

		[MetaTypeProperty("{F3B5D933-3598-4521-BA56-2CB441C9CFA4}")]
		public bool HasEntityColumnChange { get; set; }

		[MetaTypeProperty("{07C0FD50-9801-4BBC-979C-8E8469EEA5DF}")]
		public Collection<string> EntityChangedColumns {
            get {
				// Created on first read, so the getter never returns null, even after null has
				// been assigned through the setter.
				return _entityChangedColumns ?? (_entityChangedColumns = new Collection<string>());
			}
			set {
				_entityChangedColumns = value;
			}
		}

		[MetaTypeProperty("{20321707-A020-4D29-8A3A-FE7F1AD05B8E}")]
		public bool HasEntityFilters { get; set; }

		[MetaTypeProperty("{15EA2FB2-D2D9-49E1-932D-601D515D109B}")]
		public bool NewEntityChangedColumns { get; set; }

		public LocalizableString LocalizableEntityFilters {
			get {
				return _localizableEntityFilters ?? (_localizableEntityFilters = new LocalizableString());
			}
            set {
				// Merges the new value into the existing one rather than replacing it.
				_localizableEntityFilters = LocalizableString.Merge(_localizableEntityFilters, value);
			}
		}

		public string EntityFilters {
			get {
				// Example: with _entityFilters null and the localizable value "A", this returns
				// "A"; after EntityFilters is set to "B", it returns "B" whatever the localizable
				// value is.
				return _entityFilters ?? LocalizableEntityFilters.Value;
			}
			set {
				_entityFilters = value;
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "SS";
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeSchemaParameters(ProcessSchemaParameterCollection parameters) {
			base.InitializeSchemaParameters(parameters);
			// Reuses the parameter with this UId if one is already present; caption and IsResult
			// are set again either way.
			ProcessSchemaParameter recordIdParameter = AddParameterIfNotExists(parameters, _recordIdParameterUId, RecordIdParameterName,
				DataValueType.GuidDataValueTypeUId);
			recordIdParameter.Caption = GetCaptionRecordIdParameter();
			recordIdParameter.IsResult = true;
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base reads its own keys first; keys not matched below fall through with no
			// effect.
			base.ApplyMetaDataValue(reader);
			string name = reader.CurrentName;
			switch (name) {
				case SignalMetaPropertyName:
					Signal = reader.GetStringValue();
				break;
				case WaitingRandomSignalMetaPropertyName:
					WaitingRandomSignal = reader.GetBoolValue();
				break;
				case WaitingEntitySignalMetaPropertyName:
					WaitingEntitySignal = reader.GetBoolValue();
				break;
				case EntitySignalMetaPropertyName:
					// Stored as an integer and cast back to the enum without range checking.
					EntitySignal = (EntityChangeType)reader.GetIntValue();
				break;
				case HasEntityFiltersMetaPropertyName:
					HasEntityFilters = reader.GetBoolValue();
				break;
				case HasEntityColumnChangeMetaPropertyName:
					HasEntityColumnChange = reader.GetBoolValue();
				break;
				case EntityChangedColumnsMetaPropertyName:
					// Only the dictionary's keys are used, and they are appended to the current
					// collection, so a collection already filled keeps its earlier entries.
					reader.GetSerializableObjectValue<Dictionary<string, string>>().Keys.ForEach(key => {
						EntityChangedColumns.Add(key);
					});
				break;
				case NewEntityChangedColumnsMetaPropertyName:
					// Replaces the whole collection, unlike the append above.
					EntityChangedColumns = reader.GetSerializableObjectValue<Collection<string>>();
				break;
				case EntityFiltersMetaPropertyName:
					EntityFilters = reader.GetStringValue();
				break;
			}
		}

		internal override void InitializeProperties() {
			base.InitializeProperties();
			ImageList = "Norlelia.Core";
			ImageName = "intermediatecatchsignalevent-img-main.png";
		}

		#endregion

		#region Methods: Public

		protected internal override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName);
			// Example: the resource group "Group1" gives the resource name
			// "Group1.EntityFilters.Value".
			string entityFilters = $"{resourceGroupName}.EntityFilters.Value";
			LocalizableEntityFilters.SetResourceInfo(storage, resourceManagerName, entityFilters);
		}

		// Adds the filter value so it is included with the base class's localizable values.
		protected internal override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			values.Add(LocalizableEntityFilters);
		}

		protected internal override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			LocalizableEntityFilters.LoadCultureValues();
			// FindByName with a null check, so loading still works when the record-id parameter
			// has not been created.
			ProcessSchemaParameter recordIdParameter = Parameters.FindByName(RecordIdParameterName);
			if (recordIdParameter != null) {
				recordIdParameter.Caption = GetCaptionRecordIdParameter();
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value is written with the default it is compared against; ApplyMetaDataValue
			// restores whatever is written.
			writer.WriteValue(SignalMetaPropertyName, Signal, string.Empty);
			writer.WriteValue(WaitingRandomSignalMetaPropertyName, WaitingRandomSignal, true);
			writer.WriteValue(WaitingEntitySignalMetaPropertyName, WaitingEntitySignal, false);
			// The default written here is Inserted, as constructors start from it, so only Inserted
			// is omitted; on load a missing value leaves the constructor default.
			writer.WriteValue(EntitySignalMetaPropertyName, EntitySignal, EntityChangeType.Inserted);
			writer.WriteValue(HasEntityFiltersMetaPropertyName, HasEntityFilters, false);
			writer.WriteValue(HasEntityColumnChangeMetaPropertyName, HasEntityColumnChange, false);
			// Written only under the newer key, so reading it back replaces the collection in one
			// step.
			writer.WriteSerializableObjectValue(NewEntityChangedColumnsMetaPropertyName, EntityChangedColumns, null);
			// Goes through the getter, so the resolved text, even when it comes from the
			// localizable value, is saved as plain text.
			writer.WriteValue(EntityFiltersMetaPropertyName, EntityFilters, string.Empty);
		}

		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			// A dashed border is written only for a non-interrupting event whose container is not
			// a ProcessSchema; otherwise nothing extra is written and the default Solid applies.
			if (!IsInterrupting && !(Container is ProcessSchema)) {
				writer.WriteValue("ShapeBorderStrokeType", ProcessSchemaEditShapeBorderStrokeType.Dashed.ToString(),
					ProcessSchemaEditShapeBorderStrokeType.Solid.ToString());
			}
		}

		public override object Clone() {
			// Uses the copy constructor, so the clone gets its own changed-column collection and
			// filter value.
			return new ProcessSchemaStartSignalEvent(this);
		}

		#endregion

	}

}
