namespace Norlelia.Common.Git {
	/// <summary>
	/// Reports the stage of a stash apply; false stops the apply.
	/// </summary>
	public interface IGitHandlers_StashApplyProgressHandler {
		bool Invoke(GitStashApplyProgress progress);
	}
}
