namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaFormulaTask

	/// <summary>
	/// Task that works out a formula and writes the result into a parameter.
	/// </summary>
	[MetaType("{5F1A3D9C-2B7E-4F48-9D6A-7C3E2B1F4A66}")]
	[DesignModeProperty(Name = "ResultParameterMetaPath", UsageType = DesignModeUsageType.None,
		MetaPropertyName = ResultParameterMetaPathMetaIndex)]
	public class ProcessSchemaFormulaTask : ProcessSchemaScriptTask
	{

		#region Constants: Private

		private const string BodyParameterName = "Body";
		private const string ResultParameterMetaPathMetaIndex = "FT1";

		#endregion

		#region Constructors: Public

		public ProcessSchemaFormulaTask() {
			Initialize();
		}

		public ProcessSchemaFormulaTask(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaFormulaTask(ProcessSchemaFormulaTask source) : base(source) {
			Initialize();
			ResultParameterMetaPath = source.ResultParameterMetaPath;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Meta path of the parameter the result is written to.
		/// </summary>
		public string ResultParameterMetaPath { get; set; }

		/// <summary>
		/// The formula: the value of the Body parameter.
		/// </summary>
		public override string Body {
			get {
				ProcessSchemaParameter body = Parameters?.FindByName(BodyParameterName);
				return body?.SourceValue.Value ?? base.Body;
			}
			set {
				base.Body = value;
				ProcessSchemaParameter body = Parameters.FindByName(BodyParameterName);
				if (body == null) {
					body = new ProcessSchemaParameter(DataValueType.TextDataValueTypeUId) {
						UId = Guid.NewGuid(),
						Name = BodyParameterName,
						ContainerUId = UId
					};
					Parameters.Add(body);
				}
				body.SourceValue.Value = value;
				body.SourceValue.Source = ProcessSchemaParameterValueSource.Script;
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "FT";
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ResultParameterMetaPathMetaIndex) {
				ResultParameterMetaPath = reader.GetStringValue();
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ResultParameterMetaPathMetaIndex, ResultParameterMetaPath, string.Empty);
		}

		/// <summary>
		/// The parameters of the task, its Body the formula: a script that the process works out, where a script
		/// task's body is constant code.
		/// </summary>
		public override ProcessSchemaParameterCollection ForceGetParameters() {
			ProcessSchemaParameterCollection parameters = base.ForceGetParameters();
			ProcessSchemaParameterValue body = parameters.FindByName(BodyParameterName).SourceValue;
			if (body.Source == ProcessSchemaParameterValueSource.Const) {
				body.Source = ProcessSchemaParameterValueSource.Script;
			}
			return parameters;
		}

		public override object Clone() {
			return new ProcessSchemaFormulaTask(this);
		}

		#endregion

	}

	#endregion

}
