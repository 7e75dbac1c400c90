namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaEditSequenceFlowType

	/// <summary>
	//  Tyopes of sequence flow.
	/// </summary>
	public enum ProcessSchemaEditSequenceFlowType
	{

		/// <summary>
		/// Sequence.
		/// </summary>
		Sequence,

		/// <summary>
		/// Default.
		/// </summary>
		Default,

		/// <summary>
		/// Conditional.
		/// </summary>
		Conditional,

		/// <summary>
		/// Data.
		/// </summary>
		Data,

		/// <summary>
		/// Message.
		/// </summary>
		Message,

		/// <summary>
		/// Association.
		/// </summary>
		Association
	}

	#endregion
}
