using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// Result of a merge or pull: the merge commit, if one was made, and the status.
	/// </summary>
	public interface IGitMergeResult {

		IGitCommit Commit {
			get;
		}


		GitMergeStatus Status {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
