namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	#endregion

	#region Class: ProcessConditionalFlow

	/// <summary>
	/// Run-time conditional flow of a compiled process: it is taken when one of its decisions was
	/// chosen, or when a source activity gave one of the selected results.
	/// </summary>
	public class ProcessConditionalFlow : ProcessFlowElement
	{

		#region Fields: Private

		private ICollection<BranchingDecision> _matchBranchingDecisions;
		private Dictionary<Guid, Collection<Guid>> _processActivitiesSelectedResults;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Decisions on which the flow is taken.
		/// </summary>
		public ICollection<BranchingDecision> MatchBranchingDecisions {
			get {
				return _matchBranchingDecisions ?? (_matchBranchingDecisions = new BranchingDecisionCollection());
			}
			set {
				_matchBranchingDecisions = value;
			}
		}

		/// <summary>
		/// Results of the source activities on which the flow is taken, by activity identifier.
		/// </summary>
		public Dictionary<Guid, Collection<Guid>> ProcessActivitiesSelectedResults {
			get {
				return _processActivitiesSelectedResults ??
					(_processActivitiesSelectedResults = new Dictionary<Guid, Collection<Guid>>());
			}
			set {
				_processActivitiesSelectedResults = value;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Whether the flow is taken for the decisions chosen.
		/// </summary>
		public bool GetIsMatched(IEnumerable<BranchingDecision> chosenDecisions) {
			return chosenDecisions.Any(chosen => MatchBranchingDecisions.Any(decision => decision.UId == chosen.UId));
		}

		/// <summary>
		/// Whether the flow is taken for the result an activity gave.
		/// </summary>
		public bool GetIsMatched(Guid activityUId, Guid result) {
			return ProcessActivitiesSelectedResults.TryGetValue(activityUId, out Collection<Guid> results)
				&& results.Contains(result);
		}

		#endregion

	}

	#endregion

}
