namespace Norlelia.Common
{

	#region Interface: IGraphNode

	/// <summary>
	/// A node of a graph that links to the nodes it depends on.
	/// </summary>
	public interface IGraphNode
	{

		/// <summary>
		/// Nodes this node depends on; null when there are none.
		/// </summary>
		IGraphNode[] LinkedNodes { get; }

	}

	#endregion

}
