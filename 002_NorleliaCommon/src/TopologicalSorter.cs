namespace Norlelia.Common
{
	using System.Collections.Generic;

	#region Class: TopologicalSorter

	/// <summary>
	/// Sorts the vertices of a directed graph so that the target of every edge comes before its
	/// source (an edge means "depends on").
	/// </summary>
	public class TopologicalSorter
	{

		#region Fields: Private

		private readonly List<int> _vertices;
		private readonly List<List<int>> _edges;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance for about <paramref name="size"/> vertices.
		/// </summary>
		public TopologicalSorter(int size) {
			_vertices = new List<int>(size);
			_edges = new List<List<int>>(size);
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Depth-first visit: 0 - not visited, 1 - on the current path, 2 - done.
		/// </summary>
		private void Visit(int index, int[] states, List<int> path, List<int> result) {
			states[index] = 1;
			path.Add(index);
			foreach (int target in _edges[index]) {
				if (states[target] == 1) {
					var loop = path.GetRange(path.IndexOf(target), path.Count - path.IndexOf(target));
					var loopVertices = new List<int>(loop.Count);
					foreach (int loopIndex in loop) {
						loopVertices.Add(_vertices[loopIndex]);
					}
					throw new TopologicalSorterLoopsException(loopVertices);
				}
				if (states[target] == 0) {
					Visit(target, states, path, result);
				}
			}
			path.RemoveAt(path.Count - 1);
			states[index] = 2;
			result.Add(index);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds a vertex with the given value and returns its index.
		/// </summary>
		public int AddVertex(int value) {
			_vertices.Add(value);
			_edges.Add(new List<int>());
			return _vertices.Count - 1;
		}

		/// <summary>
		/// Adds an edge: the vertex <paramref name="source"/> depends on the vertex <paramref name="target"/>.
		/// </summary>
		public void AddEdge(int source, int target) {
			_edges[source].Add(target);
		}

		/// <summary>
		/// Returns the vertex values in topological order: every vertex before the vertices it depends
		/// on (each edge points forward).
		/// </summary>
		/// <exception cref="TopologicalSorterLoopsException">The graph contains a loop.</exception>
		public int[] Sort() {
			var states = new int[_vertices.Count];
			var order = new List<int>(_vertices.Count);
			for (int i = 0; i < _vertices.Count; i++) {
				if (states[i] == 0) {
					Visit(i, states, new List<int>(), order);
				}
			}
			var result = new int[order.Count];
			for (int i = 0; i < order.Count; i++) {
				result[i] = _vertices[order[order.Count - 1 - i]];
			}
			return result;
		}

		#endregion

	}

	#endregion

}
