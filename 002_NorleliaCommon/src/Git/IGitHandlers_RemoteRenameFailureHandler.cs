namespace Norlelia.Common.Git {
	/// <summary>
	/// Called for each refspec that could not be renamed with its remote.
	/// </summary>
	public interface IGitHandlers_RemoteRenameFailureHandler {
		void Invoke(string problematicRefspec);
	}
}
