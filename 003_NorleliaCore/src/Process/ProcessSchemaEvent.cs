namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaEvent

	/// <summary>
	/// Event of the process.
	/// </summary>
	[DesignModeProperty(Name = "Message", UsageType = DesignModeUsageType.None, MetaPropertyName = MessageMetaIndex)]
	[DesignModeProperty(Name = "Condition", UsageType = DesignModeUsageType.None, MetaPropertyName = ConditionMetaIndex)]
	public class ProcessSchemaEvent : ProcessSchemaParametrizedFlowNode, IParametrizedProcessSchemaElement
	{

		#region Constants: Private

		private const string MessageMetaIndex = "EV1";
		private const string ConditionMetaIndex = "EV2";

		#endregion

		#region Constants: Protected

		/// <summary>
		/// Name of the parameter that holds the identifier of the record of the event.
		/// </summary>
		protected const string RecordIdParameterName = "RecordId";

		#endregion

		#region Constructors: Public

		public ProcessSchemaEvent() {
			InitializeSchemaParameters(Parameters);
		}

		public ProcessSchemaEvent(ProcessSchema processSchema) : base(processSchema) {
			InitializeSchemaParameters(Parameters);
		}

		public ProcessSchemaEvent(ProcessSchemaEvent source) : base(source) {
			Message = source.Message;
			Condition = source.Condition;
			foreach (ProcessSchemaParameter parameter in source.Parameters) {
				if (Parameters.FindByUId(parameter.UId) == null) {
					Parameters.Add(new ProcessSchemaParameter(parameter));
				}
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Message (signal name) the event sends or waits for.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Condition of the event (the signal or message name of a start event).
		/// </summary>
		public string Condition { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Adds the parameters every event of this kind has.
		/// </summary>
		protected virtual void InitializeSchemaParameters(ProcessSchemaParameterCollection parameters) { }

		/// <summary>
		/// Adds a parameter with the given identifier unless the collection has it already, and
		/// returns the parameter.
		/// </summary>
		protected ProcessSchemaParameter AddParameterIfNotExists(ProcessSchemaParameterCollection parameters,
				Guid parameterUId, string name, Guid dataValueTypeUId) {
			ProcessSchemaParameter parameter = parameters.FindByUId(parameterUId);
			if (parameter != null) {
				return parameter;
			}
			parameter = new ProcessSchemaParameter(dataValueTypeUId) {
				UId = parameterUId,
				Name = name
			};
			parameters.Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Caption of the record identifier parameter.
		/// </summary>
		protected LocalizableString GetCaptionRecordIdParameter() {
			return new LocalizableString("Norlelia.Core", "ProcessSchemaEvent.RecordIdParameter.Caption");
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ParametersPropertyName) {
				ReadParameters(reader, Parameters);
				return;
			}
			switch (reader.CurrentName) {
				case MessageMetaIndex:
					Message = reader.GetStringValue();
					break;
				case ConditionMetaIndex:
					Condition = reader.GetStringValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(MessageMetaIndex, Message, string.Empty);
			writer.WriteValue(ConditionMetaIndex, Condition, string.Empty);
			WriteParameters(writer, Parameters);
		}

		/// <summary>
		/// Returns the parameters of the event.
		/// </summary>
		public virtual ProcessSchemaParameterCollection ForceGetParameters() {
			return Parameters;
		}

		public override object Clone() {
			return new ProcessSchemaEvent(this);
		}

		#endregion

	}

	#endregion

}
