namespace Norlelia.Common.Git {
	/// <summary>
	/// Reports push progress as objects sent, total objects and bytes; false stops the push.
	/// </summary>
	public interface IGitHandlers_PushTransferProgressHandler {
		bool Invoke(int current, int total, long bytes);
	}
}
