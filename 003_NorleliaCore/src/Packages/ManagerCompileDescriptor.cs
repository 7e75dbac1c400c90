/*
 * Keeps a named node and the set of other descriptors it depends on, exposing them as typed
 * descriptors and as IGraphNode links for graph code.
 */
namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using Norlelia.Common;

	[DebuggerDisplay("Name={Name}")]
	public class ManagerCompileDescriptor : IGraphNode
	{
		private readonly ICollection<ManagerCompileDescriptor> _dependsOnManagers;

		public ManagerCompileDescriptor(string name) {
			Name = name;
			_dependsOnManagers = new HashSet<ManagerCompileDescriptor>();
		}

		public string Name { get; private set; }

		public IEnumerable<ManagerCompileDescriptor> DependsOnManagers { get { return _dependsOnManagers; } }

		public IGraphNode[] LinkedNodes {
			// Builds a new array on each read, so a caller's copy does not change when AddManager
			// or ClearDependsOnManagers runs later.
			get { return _dependsOnManagers.Cast<IGraphNode>().ToArray(); }
		}

		public void AddManager(ManagerCompileDescriptor descriptor) {
			// Adding the descriptor itself is ignored, so a node never lists itself as a link.
			if (descriptor == this || _dependsOnManagers.Contains(descriptor)) {
				return;
			}
			_dependsOnManagers.Add(descriptor);
		}

		public void ClearDependsOnManagers() {
			_dependsOnManagers.Clear();
		}
	}
}
