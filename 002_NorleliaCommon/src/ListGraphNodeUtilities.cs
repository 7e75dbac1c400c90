namespace Norlelia.Common
{

	using System.Linq;
	using System.Collections.Generic;

	/// <summary>
	/// Represents the set of utility methods to help work with nodes in a graph.
	/// </summary>
	/// <remarks>
	/// Class contains util method:
	///  - <c>OrderByTopology</c>: sorts the elements of a sequence of items in topological sort order based on their associations
	/// </remarks>
	public static class ListGraphNodeUtilities
	{

		/// <summary>
		/// Sorts the elements of a sequence of items in topological sort order based on their associations.
		/// </summary>
		/// <typeparam name="T">The type of the elements of <paramref name="source"/>.</typeparam>
		/// <param name="source">A sequence of items to sort.</param>
		/// <returns>Enumerable collection, which sorts the elements of sequence of items in topological sort order based on their associations.</returns>
		/// <exception cref="TopologicalSorterLoopsException{T}"> Graph contains a loop. </exception>
		public static IEnumerable<T> OrderByTopology<T>(this IList<T> source) where T : IGraphNode {
			try {
				var vertices = new TopologicalSorter(source.Count);
				// Nodes are mapped to their positions in source. A node listed twice throws
				// ArgumentException here.
				var dictVertices = new Dictionary<IGraphNode, int>(source.Count);
				for (var n = 0; n < source.Count; n++) {
					var index = vertices.AddVertex(n);
					dictVertices.Add(source[n], index);
				}
				for (var n = 0; n < source.Count; n++) {
					var elements = source[n].LinkedNodes;
					if (elements == null) {
						continue;
					}
					foreach (var element in elements) {
						// A linked node that is not in source throws KeyNotFoundException.
						vertices.AddEdge(n, dictVertices[element]);
					}
				}
				return vertices.Sort().Select(index => source[index]);
			} catch (TopologicalSorterLoopsException topologicalSorterLoopsException) {
				// Vertex indexes of the loop are mapped back to the source items.
				throw new TopologicalSorterLoopsException<T>(topologicalSorterLoopsException.Loop.Select(index => source[index]).ToList());
			}
		}

	}

}
