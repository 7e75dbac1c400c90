namespace Norlelia.Common.Git {
	/// <summary>
	/// Receives the progress text sent by the server; false stops the operation.
	/// </summary>
	public interface IGitHandlers_ProgressHandler {
		bool Invoke(string serverProgressOutput);
	}
}
