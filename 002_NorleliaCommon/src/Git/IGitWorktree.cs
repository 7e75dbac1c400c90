/*
 * A worktree with its name, repository and lock state; Lock takes a reason string, while Unlock
 * takes no argument.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitWorktree
	{
		bool IsLocked { get; }
		string LockReason { get; }
		string Name { get; }
		IGitRepository WorktreeRepository { get; }

		bool Equals(object obj);
		bool Equals(IGitWorktree other);
		int GetHashCode();
		Type GetType();
		void Lock(string reason);
		string ToString();
		void Unlock();
	}
}
