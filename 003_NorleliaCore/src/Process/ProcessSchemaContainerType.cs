namespace Norlelia.Core.Process
{

	#region Enum: ProcessSchemaContainerType

	/// <summary>
	/// Represents type of the process schema element container.
	/// </summary>
	public enum ProcessSchemaContainerType
	{

		/// <summary>
		/// Container is a flow node.
		/// </summary>
		FlowNode,

		/// <summary>
		/// Container is a pool.
		/// </summary>
		Pool,

		/// <summary>
		/// Container is a lane.
		/// </summary>
		Lane,

		/// <summary>
		/// Container is a group
		/// </summary>
		Group,

		/// <summary>
		/// Container is a sub process.
		/// </summary>
		SubProcess
	}

	#endregion
}
