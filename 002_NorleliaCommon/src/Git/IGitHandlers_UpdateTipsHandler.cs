namespace Norlelia.Common.Git {
	/// <summary>
	/// Called for each reference updated by a fetch, with its old and new target; false stops the fetch.
	/// </summary>
	public interface IGitHandlers_UpdateTipsHandler {
		bool Invoke(string referenceName, IGitObjectId oldId, IGitObjectId newId);
	}
}
