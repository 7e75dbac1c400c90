namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaFlowNode

	/// <summary>
	/// Node of the process flow (event, activity or gateway) with its incoming and outgoing
	/// sequence flows.
	/// </summary>
	public class ProcessSchemaFlowNode : ProcessSchemaFlowElement
	{

		#region Fields: Private

		private readonly Collection<ProcessSchemaSequenceFlow> _incomings = new Collection<ProcessSchemaSequenceFlow>();
		private readonly Collection<ProcessSchemaSequenceFlow> _outgoings = new Collection<ProcessSchemaSequenceFlow>();

		#endregion

		#region Constructors: Public

		public ProcessSchemaFlowNode() { }

		public ProcessSchemaFlowNode(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaFlowNode(ProcessSchemaFlowNode source) : base(source) {
			IsLogging = source.IsLogging;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Sequence flows that lead into the node.
		/// </summary>
		public Collection<ProcessSchemaSequenceFlow> Incomings {
			get {
				return _incomings;
			}
		}

		/// <summary>
		/// Sequence flows that leave the node.
		/// </summary>
		public Collection<ProcessSchemaSequenceFlow> Outgoings {
			get {
				return _outgoings;
			}
		}

		/// <summary>
		/// Whether the execution of the node is logged.
		/// </summary>
		public bool IsLogging { get; set; }

		/// <summary>
		/// True for the token node that marks a running element in the flow.
		/// </summary>
		public virtual bool IsToken {
			get {
				return false;
			}
		}

		#endregion

		#region Constants: Protected

		/// <summary>
		/// Metadata key of the parameters of a parametrized node.
		/// </summary>
		protected const string ParametersPropertyName = "BN1";

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Reads the parameters of a node from metadata.
		/// </summary>
		protected static void ReadParameters(DataReader reader, ProcessSchemaParameterCollection parameters) {
			reader.ReadInto();
			parameters.ReadMetaData(reader);
			reader.ReadOut();
		}

		/// <summary>
		/// Writes the parameters of a node to metadata; nothing is written for none.
		/// </summary>
		protected static void WriteParameters(DataWriter writer, ProcessSchemaParameterCollection parameters) {
			if (parameters == null || parameters.Count == 0) {
				return;
			}
			writer.WriteStartCollection(ParametersPropertyName);
			parameters.WriteMetaData(writer);
			writer.WriteFinishCollection();
		}

		#endregion

		#region Methods: Public

		public override IEnumerable<ProcessSchemaDefaultFlow> GetOutgoingsDefaultFlows() {
			return Outgoings.OfType<ProcessSchemaDefaultFlow>().ToList();
		}

		public override IEnumerable<ProcessSchemaDefaultFlow> GetOutgoingsDefaultFlows(ProcessSchemaFlowNode flowNode) {
			return GetOutgoingsDefaultFlows().Where(flow => flow.TargetRefUId == flowNode.UId).ToList();
		}

		public override IEnumerable<ProcessSchemaConditionalFlow> GetOutgoingsConditionalFlows() {
			return Outgoings.OfType<ProcessSchemaConditionalFlow>().ToList();
		}

		public override IEnumerable<ProcessSchemaConditionalFlow> GetOutgoingsConditionalFlows(ProcessSchemaFlowNode flowNode) {
			return GetOutgoingsConditionalFlows().Where(flow => flow.TargetRefUId == flowNode.UId).ToList();
		}

		public override object Clone() {
			return new ProcessSchemaFlowNode(this);
		}

		#endregion

	}

	#endregion

}
