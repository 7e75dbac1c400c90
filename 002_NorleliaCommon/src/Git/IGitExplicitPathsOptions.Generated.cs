/*
 * Handling of unmatched paths for Remove and Unstage: a callback plus a fail switch, both
 * read-only.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitExplicitPathsOptions {

		IGitHandlers_UnmatchedPathHandler OnUnmatchedPath {
			get;
		}


		bool ShouldFailOnUnmatchedPath {
			get; // Boolean
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
