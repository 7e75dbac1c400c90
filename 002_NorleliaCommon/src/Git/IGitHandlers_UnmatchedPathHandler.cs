namespace Norlelia.Common.Git {
	/// <summary>
	/// Called for each explicit path that matched nothing.
	/// </summary>
	public interface IGitHandlers_UnmatchedPathHandler {
		void Invoke(string unmatchedPath);
	}
}
