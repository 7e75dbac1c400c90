namespace Norlelia.Common.Git {
	/// <summary>
	/// Reports the progress of a network transfer; false stops it.
	/// </summary>
	public interface IGitHandlers_TransferProgressHandler {
		bool Invoke(IGitTransferProgress progress);
	}
}
