/*
 * Picks which outgoing sequence flows a conditional gateway follows. Accept puts default flows and
 * the conditions it can check at once into ResultSequenceFlows. Flows with expression text are
 * sent through FlowService to be checked, and Accept stops there. When ResultSequenceFlows is
 * already filled, Accept skips selection, and OnVisited drops the default flow if a conditional
 * flow was chosen, then returns the target elements.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#region Class: FlowConditionalGateway

	/// <summary>
	/// Base class for conditional gateways, such as exclusive and inclusive.
	/// </summary>
	public abstract class FlowConditionalGateway : FlowElement
	{
		#region Fields: Private

		/// <summary>
		/// Selected flows: Accept fills this list, and later calls reuse it instead of checking
		/// conditions again.
		/// </summary>
		private IList<SequenceFlow> _resultSequenceFlows = new List<SequenceFlow>();

		#endregion

		#region Constructors: Protected

		protected FlowConditionalGateway(FlowSchema flowSchema, string bpmnElementName,
			ConditionEvalStrategy conditionEvalStrategy)
			: base(flowSchema, bpmnElementName) {
			ConditionEvalStrategy = conditionEvalStrategy;
		}

		protected FlowConditionalGateway(FlowElement flowElement, ConditionEvalStrategy conditionEvalStrategy)
			: base(flowElement) {
			ConditionEvalStrategy = conditionEvalStrategy;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Derived gateways can return false to keep the default flow alongside the chosen
		/// conditional flows.
		/// </summary>
		protected virtual bool ShouldRemoveDefSequenceFlowOnVisited {
			get {
				return true;
			}
		}

		#endregion

		#region Properties: Internal

		internal override bool UseClonedInstance {
			get {
				return true;
			}
		}

		internal IList<SequenceFlow> ResultSequenceFlows {
			get {
				return _resultSequenceFlows;
			}
			set {
				_resultSequenceFlows = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Way to assess condition completion.
		/// </summary>
		public ConditionEvalStrategy ConditionEvalStrategy {
			get;
			private set;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Any flow that is not a conditional sequence flow counts as the default flow.
		/// </summary>
		private bool GetIsDefSequenceFlow(SequenceFlow defSequenceFlow) {
			return defSequenceFlow.BpmnElementName != BpmnElementVocabulary.ConditionalSequenceFlowName;
		}

		private void RemoveDefSequenceFlow(IList<SequenceFlow> sequenceFlowList) {
			var defSequenceFlow = sequenceFlowList.Find(GetIsDefSequenceFlow);
			if (defSequenceFlow != null) {
				sequenceFlowList.Remove(defSequenceFlow);
			}
		}

		#endregion

		#region Methods: Protected

		protected virtual IEnumerable<FlowElement> OnVisited(FlowElement flowElement) {
			// Throws when no flow was selected, instead of returning no next elements.
			if (_resultSequenceFlows.Count == 0) {
				ThrowExceptionObjectNullOrEmpty("SequenceFlows");
			}
			if (ShouldRemoveDefSequenceFlowOnVisited) {
				// Example: results [D, A, B], where A and B are conditional, become [A, B], so
				// only the targets of A and B follow.
				if (ResultSequenceFlows.Any(sequenceFlow =>
						sequenceFlow.BpmnElementName == BpmnElementVocabulary.ConditionalSequenceFlowName)) {
					RemoveDefSequenceFlow(ResultSequenceFlows);
				}
			}
			var nextElements = new List<FlowElement>(_resultSequenceFlows.Count);
			nextElements.AddRange(_resultSequenceFlows.Select(sequenceFlow => {
				return FlowSchema.GetFlowElement(sequenceFlow.TargetFlowElementUId);
			}));

			return nextElements;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// The default handler is ignored, and this gateway's own OnVisited picks the next
		/// elements.
		/// </summary>
		internal override void SubscribeOnVisited(System.Func<FlowElement, IEnumerable<FlowElement>> defaultHandler) {
			Visited += OnVisited;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Method to interpret an elements.
		/// </summary>
		/// <param name="visitor">Flow visitor</param>
		/// <param name="previousFlowElement">Previous flow element</param>
		public override void Accept(FlowVisitor visitor, FlowElement previousFlowElement) {
			// Flows were already chosen, for example by an earlier call, so selection is skipped.
			if (ResultSequenceFlows.Count > 0) {
				base.Accept(visitor, null);
				return;
			}
			var checkConditionSequenceFlows = new LinkedList<SequenceFlow>();
			foreach (var sequenceFlow in FlowSchema.FindSequenceFlowsBySourceUId(UId)) {
				if (GetIsDefSequenceFlow(sequenceFlow)) {
					if (!ResultSequenceFlows.Contains(sequenceFlow)) {
						ResultSequenceFlows.Add(sequenceFlow);
					}
					continue;
				}
				// Flows with expression text are not checked here; they are sent to be checked
				// below.
				if (sequenceFlow.ExpressionText.IsNotNullOrEmpty()) {
					checkConditionSequenceFlows.AddLast(sequenceFlow);
					continue;
				}
				// A condition without expression text is checked now, against the gateway's
				// parameters.
				sequenceFlow.ParameterStore = ParameterStore;
				var currentProcessUId = visitor.ProcessUId;
				if (sequenceFlow.CheckCondition(currentProcessUId)) {
					ResultSequenceFlows.Add(sequenceFlow);
					// Example: with the first-true strategy, if D comes first and A is true, the
					// list goes from [D, A] to [A], and the remaining flows are never checked.
					if (ConditionEvalStrategy == ConditionEvalStrategy.FirstTrueCondition) {
						RemoveDefSequenceFlow(ResultSequenceFlows);
						base.Accept(visitor, null);
						return;
					}
				}
			}
			if (checkConditionSequenceFlows.Count == 0) {
				base.Accept(visitor, null);
				return;
			}
			// The list that is sent also carries the flows chosen so far, each one once.
			checkConditionSequenceFlows.AddRangeIfNotExists(ResultSequenceFlows);
			FlowService.SendCheckGatewayConditionsMessage(this, checkConditionSequenceFlows,
				 ConditionEvalStrategy, visitor.ProcessUId);
		}

		#endregion

	}

	#endregion

}
