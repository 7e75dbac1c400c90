namespace Norlelia.Common.Git {
	/// <summary>
	/// Called before a rebase step is applied.
	/// </summary>
	public interface IGitHandlers_RebaseStepStartingHandler {
		void Invoke(IGitBeforeRebaseStepInfo beforeRebaseStepInfo);
	}
}
