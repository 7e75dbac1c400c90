/*
 * Worktrees looked up by name, added at a path with an optional committish or branch spec, and
 * pruned.
 */
namespace Norlelia.Common.Git
{
	using System;
	using System.Collections.Generic;

	public interface IGitWorktreeCollection : IEnumerable<IGitWorktree>
	{
		IGitWorktree this[string name] { get; }

		IGitWorktree Add(string name, string path, bool isLocked);
		IGitWorktree Add(string committishOrBranchSpec, string name, string path, bool isLocked);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		/// <summary>
		/// Prune returns a bool; one overload also takes an isLocked flag.
		/// </summary>
		bool Prune(IGitWorktree worktree);
		bool Prune(IGitWorktree worktree, bool isLocked);
		string ToString();
	}
}
