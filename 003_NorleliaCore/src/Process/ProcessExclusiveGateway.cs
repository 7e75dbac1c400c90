namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessExclusiveGateway

	/// <summary>
	/// Exclusive gateway of a compiled process: the generated process takes the first outgoing flow whose
	/// condition holds; the gateway keeps how the branch is chosen.
	/// </summary>
	public class ProcessExclusiveGateway : ProcessFlowElement
	{

		#region Properties: Public

		/// <summary>
		/// Question put to the user who chooses the branch.
		/// </summary>
		public LocalizableString Question { get; set; }

		/// <summary>
		/// Whether the user must choose a branch.
		/// </summary>
		public bool IsDecisionRequired { get; set; }

		/// <summary>
		/// How the branches are chosen.
		/// </summary>
		public GatewayBranchingMode BranchingMode { get; set; }

		/// <summary>
		/// Whether one or several branches may be chosen.
		/// </summary>
		public GetewayDecisionSelectionMode DecisionMode { get; set; }

		/// <summary>
		/// Shows the user the dialog to choose a branch (process identifier, gateway name).
		/// </summary>
		public Action<Guid, string> ShowUserDecisionDialog { get; set; }

		#endregion

	}

	#endregion
}
