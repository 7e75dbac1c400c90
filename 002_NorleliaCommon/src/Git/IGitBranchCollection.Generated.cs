/*
 * Named set of branches that can be enumerated and indexed by name, and that adds, removes,
 * renames and updates them; Add and Rename each come with and without an allowOverwrite flag.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitBranchCollection : IEnumerable<IGitBranch>, System.Collections.IEnumerable {

		IGitBranch this[string name] {
			get;
		}

		IGitBranch Add(string name, string committish);

		IGitBranch Add(string name, IGitCommit commit);

		IGitBranch Add(string name, IGitCommit commit, bool allowOverwrite);

		IGitBranch Add(string name, string committish, bool allowOverwrite);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();

		void Remove(string name);

		void Remove(IGitBranch branch);

		void Remove(string name, bool isRemote);

		IGitBranch Rename(string currentName, string newName);

		IGitBranch Rename(IGitBranch branch, string newName);

		IGitBranch Rename(string currentName, string newName, bool allowOverwrite);

		IGitBranch Rename(IGitBranch branch, string newName, bool allowOverwrite);
		string ToString();
		/// <summary>
		/// Takes a params array of actions, and each action receives an IGitBranchUpdater whose
		/// Remote, TrackedBranch and UpstreamBranch members are setters only.
		/// </summary>
		IGitBranch Update(IGitBranch branch, params Action<IGitBranchUpdater>[] actions);
	}
}
