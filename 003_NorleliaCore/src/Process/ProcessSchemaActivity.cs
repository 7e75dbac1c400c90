namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaActivity

	/// <summary>
	/// Activity of the process: a task or a sub-process.
	/// </summary>
	public class ProcessSchemaActivity : ProcessSchemaParametrizedFlowNode, IParametrizedProcessSchemaElement
	{

		#region Constructors: Public

		public ProcessSchemaActivity() { }

		public ProcessSchemaActivity(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaActivity(ProcessSchemaActivity source) : base(source) {
			SchemaUId = source.SchemaUId;
			IsExpanded = source.IsExpanded;
			foreach (ProcessSchemaParameter parameter in source.Parameters) {
				Parameters.Add(new ProcessSchemaParameter(parameter));
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the schema the activity runs (a user task or a sub-process).
		/// </summary>
		public virtual Guid SchemaUId { get; set; }

		/// <summary>
		/// Whether the activity is drawn expanded.
		/// </summary>
		public bool IsExpanded { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Finds a parameter of the schema the activity runs.
		/// </summary>
		protected virtual ProcessSchemaParameter FindSchemaParameterByUId(Guid schemaParameterUId) {
			return GetSchemaParameters().FindByUId(schemaParameterUId);
		}

		/// <summary>
		/// Returns the parameters of the schema the activity runs.
		/// </summary>
		protected virtual ProcessSchemaParameterCollection GetSchemaParameters() {
			return new ProcessSchemaParameterCollection();
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ParametersPropertyName) {
				ReadParameters(reader, Parameters);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the parameters of the activity.
		/// </summary>
		public virtual ProcessSchemaParameterCollection ForceGetParameters() {
			return Parameters;
		}

		/// <summary>
		/// Adds the parameters of the schema the activity runs that it does not have yet.
		/// </summary>
		public override void SynchronizeParameters() {
			foreach (ProcessSchemaParameter schemaParameter in GetSchemaParameters()) {
				if (Parameters.FindByUId(schemaParameter.UId) == null) {
					Parameters.Add(new ProcessSchemaParameter(schemaParameter));
				}
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			WriteParameters(writer, Parameters);
		}

		public override object Clone() {
			return new ProcessSchemaActivity(this);
		}

		#endregion

	}

	#endregion

}
