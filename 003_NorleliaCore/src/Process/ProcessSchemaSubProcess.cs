namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Sub process server process schema element.
	/// </summary>
	[DesignModeClass(DefNamePrefix = "SubProcess")]
	[DesignModeProperty(Name = "FlowElements", UsageType = DesignModeUsageType.None,
		MetaPropertyName = FlowElementsPropertyName)]
	[DesignModeProperty(Name = "Artifacts", UsageType = DesignModeUsageType.None,
		MetaPropertyName = ArtifactsPropertyName)]
	[DesignModeProperty(Name = "SchemaUId", MetaPropertyName = SchemaUIdPropertyName, IsRequired = true, Position = 2,
		ValuesProvider = "ProcessSchemaManagerExceptedUIdValuesProvider")]
	[DesignModeProperty(Name = "UseLastSchemaVersion", UsageType = DesignModeUsageType.General, Position = 3,
		MetaPropertyName = UseLastSchemaVersionPropertyName)]
	[DesignModeProperty(Name = "TriggeredByEvent", MetaPropertyName = TriggeredByEventPropertyName,
		UsageType = DesignModeUsageType.None)]
	public class ProcessSchemaSubProcess : ProcessSchemaActivity, IProcessSchemaFlowElementsContainer
	{
		#region Constants

		/// <summary>
		/// These short keys are the property names in saved metadata; renaming one makes stored
		/// diagrams lose that value on load.
		/// </summary>
		private const string TriggeredByEventPropertyName = "CK1";
		private const string FlowElementsPropertyName = "CK2";
		private const string ArtifactsPropertyName = "CK3";
		private const string SchemaUIdPropertyName = "CK4";
		private const string UseLastSchemaVersionPropertyName = "CK5";

		#endregion

		#region Fields

		/// <summary>
		/// UId of the process schema, necessary for execution.
		/// </summary>
		private Guid _schemaUId;

		/// <summary>
		/// Flag, the process scheme is initialized.
		/// </summary>
		private bool _isSchemaInitialized;

		/// <summary>
		/// Nested process schema.
		/// </summary>
		private ProcessSchema _schema;

		/// <summary>
		/// Nested sub process flow elements.
		/// </summary>
		private ProcessSchemaFlowElementCollection _flowElements;

		/// <summary>
		/// Nested sub process artifacts.
		/// </summary>
		private ProcessSchemaArtifactCollection _artifacts;

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaSubProcess"/> instance.
		/// </summary>
		public ProcessSchemaSubProcess() {
			// Every constructor ends in Initialize so each instance, copied or new, carries the
			// same BPMN element name.
			Initialize();
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaSubProcess"/> instance.
		/// </summary>
		/// <param name="processSchema"><see cref="ProcessSchema"/> instance.</param>
		public ProcessSchemaSubProcess(ProcessSchema processSchema) : base(processSchema) {
			Caption = new LocalizableString("Norlelia.Core", "ProcessSchemaSubProcess.Caption");
			Initialize();
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaSubProcess"/> instance.
		/// </summary>
		/// <param name="source">Source instance.</param>
		public ProcessSchemaSubProcess(ProcessSchemaSubProcess source) : base(source) {
			// Goes through the setter, so the copy resets its cached schema and resynchronizes its
			// parameters rather than sharing the source's loaded schema.
			SchemaUId = source.SchemaUId;
			TriggeredByEvent = source.TriggeredByEvent;
			UseLastSchemaVersion = source.UseLastSchemaVersion;
			// A source that never touched FlowElements or Artifacts has null fields; copying only
			// when set keeps the copy lazy in the same way.
			if (source._flowElements != null) {
				_flowElements = new ProcessSchemaFlowElementCollection(source._flowElements);
			}
			if (source._artifacts != null) {
				_artifacts = new ProcessSchemaArtifactCollection(source._artifacts);
			}
			Initialize();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Nested meta schema UId.
		/// </summary>
		[MetaTypeProperty("{1350ADFA-8D64-40F7-B485-433058D258B0}")]
		public override Guid SchemaUId {
			get => _schemaUId;
			set {
				_schemaUId = value;
				// Changing the UId discards the cached schema so the next Schema read loads the
				// one that matches.
				_isSchemaInitialized = false;
				_schema = null;
				// Runs after the cache is cleared, so parameters are rebuilt against the new
				// schema, and values set in this element are wiped by ClearParametersSourceValue.
				SynchronizeParameters();
			}
		}

		/// <inheritdoc cref="IMetaSchema.ParentMetaSchema"/>
		public override IMetaSchema ParentMetaSchema {
			set {
				base.ParentMetaSchema = value;
				// The cast assumes the parent is a MetaSchema, and each child below assumes a
				// ProcessSchema; another type throws InvalidCastException.
				FlowElements.ParentMetaSchema = (MetaSchema)value;
				Artifacts.ParentMetaSchema = (MetaSchema)value;
				foreach (ProcessSchemaFlowElement flowElement in FlowElements) {
					flowElement.ParentMetaSchema = value;
					flowElement.ProcessSchema = (ProcessSchema)value;
				}
				foreach (ProcessSchemaArtifact artifact in Artifacts) {
					artifact.ParentMetaSchema = value;
					artifact.ProcessSchema = (ProcessSchema)value;
				}
			}
		}

		/// <summary>
		/// Flag to use the latest process schema version.
		/// </summary>
		[MetaTypeProperty("{4FD6C6B7-790C-45D3-9029-D47865EC3E29}")]
		public bool UseLastSchemaVersion {
			get; 
			set;
		}

		/// <summary>
		/// Nested process schema.
		/// </summary>
		public ProcessSchema Schema {
			get {
				if (_isSchemaInitialized) {
					return _schema;
				}
				// A null result is cached too, so an unknown or empty UId is looked up only once
				// until SchemaUId or Schema is set again.
				_schema = FindProcessSchemaByUId(_schemaUId);
				InitializeSerializeToDbProperty(_schema);
				_isSchemaInitialized = true;
				return _schema;
			}
			set {
				// Assigning the same instance returns early so the UId and flag stay as they are.
				if (_schema == value) {
					return;
				}
				_schema = value;
				// Setting null clears the UId to Guid.Empty, which WriteMetaData then leaves out
				// of the output.
				_schemaUId = _schema != null ? _schema.UId : Guid.Empty;
				_isSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Flag to triggered event process.
		/// </summary>
		[MetaTypeProperty("{B10C0EE2-9A52-4984-81C6-FBBD755996DB}")]
		public bool TriggeredByEvent {
			get; 
			set;
		}

		/// <summary>
		/// Sub process flow elements.
		/// </summary>
		public ProcessSchemaFlowElementCollection FlowElements => _flowElements ?? (_flowElements =
			new ProcessSchemaFlowElementCollection(this) {
				ParentMetaSchema = ProcessSchema
			});

		/// <summary>
		/// Sub process artifacts.
		/// </summary>
		public ProcessSchemaArtifactCollection Artifacts => _artifacts ??
			(_artifacts = new ProcessSchemaArtifactCollection(this));

		#region Properties: Obsolete

		/// <summary>
		/// Flag to use latest schema version on execution (reject parameters values from some versions, 
		/// use from lastest instead).
		/// </summary>
		[Obsolete("7.10 | Property is not in use and will be removed in upcoming builds")]
		public bool IsUsingTheLatestVersion {
			get; 
			set;
		}

		#endregion

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "SP";
		}

		private void InitializeSerializeToDbProperty(ProcessSchema processSchema) {
			// SerializeToDB only ever turns on here; a nested schema with it off leaves this
			// element's own value alone.
			if (processSchema != null && processSchema.SerializeToDB) {
				SerializeToDB = processSchema.SerializeToDB;
			}
		}

		/// <summary>
		/// Search process scheme by UId. If the element is serialized from metadata, the scheme is received
		/// from metadata, otherwise by UId.
		/// </summary>
		/// <param name="schemaUId">Process schema <see cref="Guid"/>.</param>
		private ProcessSchema FindProcessSchemaByUId(Guid schemaUId) {
			if (schemaUId.IsEmpty()) {
				return null;
			}
			var processSchemaManager = BaseProcessSchema.SchemaManagerProvider
				.GetManager<ProcessSchemaManager>();
			// Checking the manager first means a UId with no registered schema gives null instead
			// of a failing instance load.
			if (processSchemaManager.FindItemByUId(schemaUId) == null) {
				return null;
			}
			// The lookup checks the argument but the load uses the SchemaUId property; they match
			// whenever this is called from Schema.
			return IsSerializedFromMetaData
				? processSchemaManager.GetInstanceFromMetaData(SchemaUId)
				: processSchemaManager.GetInstanceByUId(SchemaUId);
		}

		private void ClearParametersSourceValue() {
			foreach (ProcessSchemaParameter processSchemaParameter in Parameters) {
				ProcessSchemaParameterValue sourceValue = processSchemaParameter.SourceValue;
				// Only values last changed in the same schema that created the parameter are
				// cleared; values overridden elsewhere are kept.
				if (processSchemaParameter.CreatedInSchemaUId == sourceValue.ModifiedInSchemaUId) {
					sourceValue.Source = ProcessSchemaParameterValueSource.None;
					sourceValue.Value = null;
					sourceValue.LocalizableDisplayValue.ClearCultureValues();
					sourceValue.MetaPath = null;
				}
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Search parameter by UId in process schema.
		/// </summary>
		/// <param name="schemaParameterUId">Process schema parameter <see cref="Guid"/>.</param>
		protected override ProcessSchemaParameter FindSchemaParameterByUId(Guid schemaParameterUId) {
			if (Schema == null) {
				return null;
			}
			return (ProcessSchemaParameter)Schema.FindBaseElementByUId(schemaParameterUId);
		}

		/// <summary>
		/// Get internal process schema parameters.
		/// </summary>
		protected override ProcessSchemaParameterCollection GetSchemaParameters() {
			if (Schema == null) {
				return new ProcessSchemaParameterCollection();
			}
			return Schema.Parameters;
		}

		/// <summary>
		/// Deserializes the object's property with the specified name.
		/// </summary>
		/// <param name="reader">The <see cref="DataReader"/> object with deserialized data.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case TriggeredByEventPropertyName:
					TriggeredByEvent = reader.GetBoolValue();
					break;
				case FlowElementsPropertyName:
					// ReadInto and ReadOut must bracket the nested read so the reader resumes at
					// this element's next property.
					reader.ReadInto();
					FlowElements.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ArtifactsPropertyName:
					reader.ReadInto();
					Artifacts.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case SchemaUIdPropertyName:
					// Written straight to the field, skipping the setter, so loading does not
					// clear parameters or trigger a schema lookup mid-read.
					_schemaUId = reader.GetGuidValue();
					break;
				case UseLastSchemaVersionPropertyName:
					UseLastSchemaVersion = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="ProcessSchemaBaseElement.SynchronizeParameters"/>
		public override void SynchronizeParameters() {
			base.SynchronizeParameters();
			ClearParametersSourceValue();
		}

		/// <summary>
		/// Serializes the object into the <paramref name="writer"/>.
		/// </summary>
		/// <param name="writer">The <see cref="DataWriter"/> object to save data to.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(TriggeredByEventPropertyName, TriggeredByEvent, false);
			// Default values are passed so properties equal to them can be omitted, e.g.
			// TriggeredByEvent false or an empty UId.
			writer.WriteValue(SchemaUIdPropertyName, SchemaUId, Guid.Empty);
			writer.WriteValue(UseLastSchemaVersionPropertyName, UseLastSchemaVersion, false);
			writer.WriteStartCollection(FlowElementsPropertyName);
			FlowElements.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(ArtifactsPropertyName);
			Artifacts.WriteMetaData(writer);
			writer.WriteFinishCollection();
		}

		/// <inheritdoc cref="ProcessSchemaBaseElement.WriteUIData"/>
		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			// Lanes and lane sets cannot be dropped into a sub-process shape in the designer.
			WriteUnallowedDropGroupNamesUIData(writer, new[] { "Lane", "LaneSet" });
			// An event-triggered sub-process is drawn with a dotted border; otherwise the solid
			// default applies.
			if (TriggeredByEvent) {
				writer.WriteValue("ShapeBorderStrokeType", ProcessSchemaEditShapeBorderStrokeType.Dotted.ToString(),
					ProcessSchemaEditShapeBorderStrokeType.Solid.ToString());
			}
		}

		/// <summary>
		/// Creates a new instance of <see cref="ProcessSchemaSubProcess"/> as a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of the current instance.</returns>
		public override object Clone() {
			return new ProcessSchemaSubProcess(this);
		}

		/// <inheritdoc cref="ProcessSchemaBaseElement.GetMetaItems"/>
		public override void GetMetaItems(ICollection<IMetaItem> metaItems) {
			base.GetMetaItems(metaItems);
			FlowElements.GetMetaItems(metaItems);
			Artifacts.GetMetaItems(metaItems);
		}

		#endregion
	}
}
