namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaEditElementType

	/// <summary>
	/// Provides access to process schema element types.
	/// </summary>
	public enum ProcessSchemaEditElementType
	{

		/// <summary>
		/// Nil process element type.
		/// </summary>
		None,

		/// <summary>
		/// Process schema process element type.
		/// </summary>
		ProcessSchema,

		/// <summary>
		/// Container process process element type.
		/// </summary>
		Container,

		/// <summary>
		/// Flow node process element type.
		/// </summary>
		FlowNode,

		/// <summary>
		/// Sequence flow process element type.
		/// </summary>
		SequenceFlow,

		/// <summary>
		/// Parameter process element type.
		/// </summary>
		Parameter,

		// The names ProcessSchemaDesignModeManager uses for FlowNode and SequenceFlow.
		Node = FlowNode,

		Link = SequenceFlow
	}

	#endregion
}
