namespace Norlelia.Core.Process
{

	#region Enum: GetewayDecisionSelectionMode

	/// <summary>
	/// Selection mode in element properties in gateway node.
	/// </summary>
	public enum GetewayDecisionSelectionMode
	{
		/// <summary>
		/// Select single decision.
		/// </summary>
		Single,

		/// <summary>
		/// Multiple decision selection.
		/// </summary>
		Multiple
	}

	#endregion
}
