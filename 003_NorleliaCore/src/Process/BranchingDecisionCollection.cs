namespace Norlelia.Core.Process
{
	#region Using

	using System.Collections.ObjectModel;

	#endregion

	#region Class: BranchingDecisionCollection

	/// <summary>
	/// Decisions of a gateway or of a conditional flow.
	/// </summary>
	public class BranchingDecisionCollection : Collection<BranchingDecision>
	{
	}

	#endregion

}
