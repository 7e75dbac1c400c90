namespace Norlelia.Core.Process
{
	using System;

	#region Enum: ConditionEvalStrategy

	/// <summary>
	/// Strategy to be used while having multiple SequenceFlows with
	/// <see cref="SequenceFlow.ConditionInfo.SchemaElementUId">ConditionInfo.SchemaElementUId</see> and
	/// <see cref="SequenceFlow.ConditionInfo.Negation">ConditionInfo.Negation</see> not set.
	/// </summary>
	/// <remarks>
	/// These flows are defined as SequenceFlows with <see cref="SequenceFlow.ConditionInfo">ConditionInfo</see>
	/// that are not conditional. They connect elements like Gateway and another element, e.g. published
	/// SubProcess, UserTask or ScriptTask, but their choice logic is identical - only expression in their
	/// ConditionInfo differs.
	/// </remarks>
	[Serializable]
	public enum ConditionEvalStrategy
	{
		/// <summary>
		/// Condition is chosen which result in <b>False</b>.
		/// </summary>
		Exclusive,

		/// <summary>
		/// Condition is chosen which result in <b>True</b>.
		/// </summary>
		Inclusive,
		/// <summary>
		/// The name FlowConditionalGateway uses: the first flow whose condition is true is taken, the
		/// others are not (<see cref="Exclusive"/>).
		/// </summary>
		FirstTrueCondition = Exclusive
	}

	#endregion

}
