using System.Collections.Generic;

namespace Norlelia.Common.Git {
	/// <summary>
	/// A commit log: the commits it walks.
	/// </summary>
	public interface IGitICommitLog : IEnumerable<IGitCommit>, System.Collections.IEnumerable {
	}
}
