namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;

	#region Class: TopologicalSorterLoopsException

	/// <summary>
	/// The exception that <see cref="TopologicalSorter"/> throws when the graph contains a loop.
	/// </summary>
	public class TopologicalSorterLoopsException : InvalidOperationException
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance with the vertex indexes that form the loop.
		/// </summary>
		public TopologicalSorterLoopsException(IList<int> loop)
			: base("Graph contains a loop: " + string.Join("-->", loop)) {
			Loop = loop;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Vertex indexes that form the loop, in the order of the edges.
		/// </summary>
		public IList<int> Loop { get; private set; }

		#endregion

	}

	#endregion

}
