namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;

	#region Class: TopologicalSorterLoopsException<T>

	/// <summary>
	/// The exception that is thrown when a sequence of graph nodes contains a loop.
	/// </summary>
	/// <typeparam name="T">Type of the graph nodes.</typeparam>
	public class TopologicalSorterLoopsException<T> : InvalidOperationException
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance with the nodes that form the loop.
		/// </summary>
		public TopologicalSorterLoopsException(IList<T> loop)
			: base("Graph contains a loop: " + string.Join("-->", loop)) {
			Loop = loop;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Nodes that form the loop, in the order of their links.
		/// </summary>
		public IList<T> Loop { get; private set; }

		#endregion

	}

	#endregion

}
