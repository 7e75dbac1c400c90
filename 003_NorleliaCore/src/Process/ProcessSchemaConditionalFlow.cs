/*
 * Describes a sequence flow taken only on a condition. It keeps, for each source activity, the
 * result identifiers that select the flow and saves them in metadata under their own key. At run
 * time it becomes a conditional link that carries the condition expression. Every constructor sets
 * the flow type to conditional, and both collections are created on first read, so their getters
 * never return null.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaConditionalFlow

	/// <summary>
	/// Sequence flow taken only when its condition holds: the condition expression, or one of the
	/// decisions (results) selected for the activities it leaves.
	/// </summary>
	[MetaType("{6B1C4C05-5C86-4D3E-9C0B-3A8B1D5A2F33}")]
	[DesignModeProperty(Name = "ProcessActivitiesSelectedResults", UsageType = DesignModeUsageType.None,
		MetaPropertyName = SelectedResultsMetaIndex)]
	public class ProcessSchemaConditionalFlow : ProcessSchemaSequenceFlow
	{

		#region Constants: Private

		/// <summary>
		/// Metadata key for the selected results; reading and writing must use the same key or
		/// saved results are lost on load.
		/// </summary>
		private const string SelectedResultsMetaIndex = "CF1";

		#endregion

		#region Fields: Private

		private Dictionary<Guid, Collection<Guid>> _processActivitiesSelectedResults;
		private ICollection<BranchingDecision> _matchBranchingDecisions;

		#endregion

		#region Constructors: Public

		public ProcessSchemaConditionalFlow() {
			Initialize();
		}

		public ProcessSchemaConditionalFlow(ProcessSchema processSchema)
				: base(processSchema, ProcessSchemaEditSequenceFlowType.Conditional) {
			Initialize();
		}

		/// <summary>
		/// The dictionary is rebuilt with fresh lists, so editing the copy's results does not
		/// change the source's.
		/// </summary>
		public ProcessSchemaConditionalFlow(ProcessSchemaConditionalFlow source) : base(source) {
			Initialize();
			foreach (KeyValuePair<Guid, Collection<Guid>> pair in source.ProcessActivitiesSelectedResults) {
				ProcessActivitiesSelectedResults[pair.Key] = new Collection<Guid>(new List<Guid>(pair.Value));
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Results of the source activities on which the flow is taken, by activity identifier.
		/// </summary>
		public Dictionary<Guid, Collection<Guid>> ProcessActivitiesSelectedResults {
			get {
				// Assigning null only clears the field; the next read returns a new empty
				// dictionary.
				return _processActivitiesSelectedResults ??
					(_processActivitiesSelectedResults = new Dictionary<Guid, Collection<Guid>>());
			}
			set {
				_processActivitiesSelectedResults = value;
			}
		}

		/// <summary>
		/// Decisions on which the flow is taken.
		/// </summary>
		public ICollection<BranchingDecision> MatchBranchingDecisions {
			get {
				return _matchBranchingDecisions ?? (_matchBranchingDecisions = new List<BranchingDecision>());
			}
			set {
				_matchBranchingDecisions = value;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Runs after the base constructor, so the type is conditional whatever the base
		/// constructor left behind.
		/// </summary>
		private void Initialize() {
			FlowType = ProcessSchemaEditSequenceFlowType.Conditional;
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// The stored dictionary replaces the current one whole; it is not merged into it.
			if (reader.CurrentName == SelectedResultsMetaIndex) {
				ProcessActivitiesSelectedResults =
					reader.GetSerializableObjectValue<Dictionary<Guid, Collection<Guid>>>();
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Creates the run-time link: a conditional sequence flow that keeps the condition.
		/// </summary>
		internal override SequenceFlow CreateSequenceFlowElement(FlowSchema flowSchema) {
			ValidateUtilities.CheckArgumentNull(flowSchema, "flowSchema");
			// Only the identifier, name, both ends and the condition expression are set on the
			// run-time link; the selected results stay on the schema element.
			ConditionalSequenceFlow sequenceFlow = flowSchema.CreateConditionalSequenceFlow(UId, Name);
			sequenceFlow.TargetFlowElementUId = TargetRefUId;
			sequenceFlow.SourceFlowElementUId = SourceRefUId;
			sequenceFlow.ExpressionText = ConditionExpression;
			return sequenceFlow;
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// An empty dictionary is not written. On reading, the getter then supplies an empty
			// one, so an empty set round-trips unchanged.
			if (ProcessActivitiesSelectedResults.Count > 0) {
				writer.WriteSerializableObjectValue(SelectedResultsMetaIndex, ProcessActivitiesSelectedResults, null);
			}
		}

		public override object Clone() {
			return new ProcessSchemaConditionalFlow(this);
		}

		#endregion

	}

	#endregion

}
