namespace Norlelia.Common.Git {
	/// <summary>
	/// Called for each reference the remote refused during a push.
	/// </summary>
	public interface IGitHandlers_PushStatusErrorHandler {
		void Invoke(IGitPushStatusError pushStatusError);
	}
}
