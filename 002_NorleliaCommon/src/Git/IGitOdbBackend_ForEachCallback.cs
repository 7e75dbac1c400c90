namespace Norlelia.Common.Git {
	/// <summary>
	/// Called by IGitOdbBackend.ForEach for each object id; a non-zero result stops the walk.
	/// </summary>
	public interface IGitOdbBackend_ForEachCallback {
		int Invoke(IGitObjectId id);
	}
}
