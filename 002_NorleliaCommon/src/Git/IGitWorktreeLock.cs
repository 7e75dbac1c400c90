namespace Norlelia.Common.Git
{
	using System;

	/// <summary>
	/// A lock applied to a worktree to prevent it being pruned
	/// </summary>
	public interface IGitWorktreeLock
	{
		bool IsLocked { get; }
		string Reason { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
