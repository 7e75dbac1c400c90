/*
 * Rewrite data that carries just a commit message string, read-only.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCommitRewriteInfo {

		string Message {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
