/*
 * Commit walk bounds typed as object, so any value compiles, plus a first-parent-only switch.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCommitFilter {

		object ExcludeReachableFrom {
			get; // System.Object
		}


		bool FirstParentOnly {
			get; // Boolean
		}


		object IncludeReachableFrom {
			get; // System.Object
		}

		Type GetType();
	}
}
