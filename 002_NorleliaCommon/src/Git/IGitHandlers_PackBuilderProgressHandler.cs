namespace Norlelia.Common.Git {
	/// <summary>
	/// Reports the pack builder's stage and progress; false stops the push.
	/// </summary>
	public interface IGitHandlers_PackBuilderProgressHandler {
		bool Invoke(GitHandlers_PackBuilderStage stage, int current, int total);
	}
}
