namespace Norlelia.Common.Git {
	/// <summary>
	/// Called after a rebase step has been applied.
	/// </summary>
	public interface IGitHandlers_RebaseStepCompletedHandler {
		void Invoke(IGitAfterRebaseStepInfo afterRebaseStepInfo);
	}
}
