namespace Norlelia.Core.Process
{
	using System.Collections.Generic;

	/// <summary>
	/// Provides result decisions.
	/// </summary>
	public interface IDecisionProvider
	{

		/// <summary>
		/// Collection of branching decisions.
		/// </summary>
		ICollection<BranchingDecision> BranchingDecisions { get; set; }

		/// <summary>
		/// Collection of result decisions
		/// </summary>
		ICollection<BranchingDecision> ResultDecisions { get; set; }

		/// <summary>
		/// Check if collection has at least one result decision.
		/// </summary>
		/// <param name="searchDecisions">Search collection to check.</param>
		/// <returns>State if search collection has result decision.</returns>
		bool GetHasResultDecision(ICollection<BranchingDecision> searchDecisions);
	}
}
