namespace Norlelia.Core.Process
{

	/// <summary>
	/// Specifies gateway branching mode.
	/// </summary>
	#region Enum: GatewayBranchingMode

	public enum GatewayBranchingMode
	{

		/// <summary>
		/// Process element that is connected to appropriate gateways automatically determines
		/// which exactly gateway it is connected to <seealso cref="BaseGateway.DecisionCollection" />.
		/// </summary>
		Auto,

		/// <summary>
		/// Element is connected to <seealso cref="BaseGateway.DecisionCollection" /> that are
		/// set to the <seealso cref="GatewayProperties" />.
		/// </summary>
		UserDecision
	}

	#endregion

}
