/*
 * Models a script task element of a process schema. It holds the script text and a flow-engine
 * flag, reads both from metadata under short keys, and writes them back. The script is also
 * exposed as a single text parameter, which ForceGetParameters builds on demand from the current
 * Body. Stored parameters are skipped when reading and cleared before writing, so that parameter
 * always comes from Body.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using System.Diagnostics;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Process.Configuration;

	#endregion

	#region Class: ProcessSchemaScriptTask
	[MetaType("{0770FBE1-633F-424a-B45C-A712B7AAFF0A}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "ScriptTask")]
	[DesignModeProperty(Name = BodyParameterName, DefValue = BodyDefaultValue, UsageType = DesignModeUsageType.None,
		Editor = "xtype=memoedit;height=440;margin=1;isScriptEditor=true;", MetaPropertyName = BodyPropertyName)]
	[DesignModeProperty(Name = "SerializeToDB", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "UseFlowEngineScriptVersion", UsageType = DesignModeUsageType.General,
		MetaPropertyName = UseFlowEngineScriptVersionPropertyName, Group = "Behaviour")]
	public class ProcessSchemaScriptTask : ProcessSchemaTask, ISchemaMethod
	{
		#region Fields

		/// <summary>
		/// Short metadata keys; ApplyMetaDataValue reads and WriteMetaData writes these same names,
		/// so changing one breaks loading of saved data.
		/// </summary>
		private const string BodyPropertyName = "CH1";
		private const string UseFlowEngineScriptVersionPropertyName = "CH2";
		private const string BodyDefaultValue = "return true;";
		private const string ScriptTaskImageName = "scripttask-img-main.png";
		protected const string TextDataValueTypeName = "Text";

		internal const string BodyParameterName = "Body";

		private readonly ProcessSchemaParameterCollection _parameters = new ProcessSchemaParameterCollection();
		private string _body = BodyDefaultValue;

		/// <summary>
		/// Fixed identifier, so the Body parameter has the same UId in every script task instance.
		/// </summary>
		protected readonly Guid BodyProcessSchemaParameterUId = new Guid("1D79DE8E-5DC7-4FD9-90B1-9EF3D9F07A53");

		#endregion

		#region Constructors: Public

		public ProcessSchemaScriptTask() {
			Initialize();
		}

		/// <summary>
		/// Used by Clone; Initialize runs after the base copy and then Body and the flag are copied
		/// across.
		/// </summary>
		public ProcessSchemaScriptTask(ProcessSchemaScriptTask source)
			: base(source) {
			Initialize();
			Body = source.Body;
			UseFlowEngineScriptVersion = source.UseFlowEngineScriptVersion;
		}

		public ProcessSchemaScriptTask(ProcessSchema processSchema)
			: base(processSchema) {
			Initialize();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Decompresses the bytes, decodes them as UTF-8 and assigns the field directly, so
		/// overrides of the virtual Body setter do not run.
		/// </summary>
		public byte[] ZipBody {
			set {
				_body = Encoding.UTF8.GetString(Compressor.UnZip(value));
			}
		}

		[MetaTypeProperty("{B6EFE871-F024-4550-9BAD-7A90B0C840CE}")]
		public virtual string Body {
			get {
				return _body;
			}
			set {
				_body = value;
			}
		}

		[MetaTypeProperty("{E49FAA08-70EE-11E5-9D5C-854A1E5D46B0}")]
		public bool UseFlowEngineScriptVersion {
			get;
			set;
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ST";
		}

		private ProcessSchemaParameter CreateBodyProcessSchemaParameter() {
			var dataValueTypeManager = new DataValueTypeManager();
			return new ProcessSchemaParameter(dataValueTypeManager.GetInstanceByName(TextDataValueTypeName)) {
				DataValueTypeManager = dataValueTypeManager,
				Name = BodyParameterName,
				UId = BodyProcessSchemaParameterUId
			};

		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The Parameters entry returns before the base sees it, so saved parameters are never
		/// loaded; every other name goes to the base first, then this class picks up its two keys.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			if (reader.CurrentName == ParametersPropertyName) {
				return;
			}
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case BodyPropertyName:
					Body = reader.GetStringValue();
					break;
				case UseFlowEngineScriptVersionPropertyName:
					UseFlowEngineScriptVersion = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// The script task image is applied only when the base left ImageName null or empty.
		/// </summary>
		internal override void InitializeProperties() {
			base.InitializeProperties();
			if (string.IsNullOrEmpty(ImageName)) {
				ImageName = ScriptTaskImageName;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			// Parameters is emptied before the base writes, so the Body parameter is not written
			// with the other metadata.
			Parameters.Clear();
			base.WriteMetaData(writer);
			writer.WriteValue(BodyPropertyName, Body, string.Empty);
			writer.WriteValue(UseFlowEngineScriptVersionPropertyName, UseFlowEngineScriptVersion, false);
		}

		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			writer.WriteValue("TaskType", ProcessSchemaEditTaskType.Script.ToString(),
				ProcessSchemaEditTaskType.Task.ToString());
			// For an inherited element the body is compared with the base schema's element of the
			// same UId; IsModified is written only when the two differ.
			if (IsInherited) {
				var baseProcessSchemaScriptTask = (ProcessSchemaScriptTask)ProcessSchema.GetBaseElementByUId(UId, true);
				if (!string.Equals(baseProcessSchemaScriptTask.Body, Body)) {
					writer.WriteValue("IsModified", true, default(bool));
				}
			}
		}

		#endregion

		#region Methods: ICloneable

		public override object Clone() {
			return new ProcessSchemaScriptTask(this);
		}

		#endregion

		#region Methods: ISchemaMethods

		/// <summary>
		/// The Body parameter is created once and reused, and each call refreshes it: Body "return
		/// true;" gives a Const value, while an empty Body gives source None.
		/// </summary>
		public override ProcessSchemaParameterCollection ForceGetParameters() {
			ProcessSchemaParameter bodyProcessSchemaParameter = _parameters.FindByName(BodyParameterName);
			if (bodyProcessSchemaParameter == null) {
				bodyProcessSchemaParameter = CreateBodyProcessSchemaParameter();
				_parameters.Add(bodyProcessSchemaParameter);
			}
			ProcessSchemaParameterValue bodyProcessSchemaParameterValue = bodyProcessSchemaParameter.SourceValue;
			bodyProcessSchemaParameterValue.Value = Body;
			bodyProcessSchemaParameterValue.Source = Body.IsNullOrEmpty()
				? ProcessSchemaParameterValueSource.None
				: ProcessSchemaParameterValueSource.Const;
			return _parameters;
		}

		#endregion

	}

	#endregion

}
