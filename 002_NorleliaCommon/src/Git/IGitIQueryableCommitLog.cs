namespace Norlelia.Common.Git {
	/// <summary>
	/// A commit log that can be narrowed by a commit filter.
	/// </summary>
	public interface IGitIQueryableCommitLog : IGitICommitLog {

		/// <summary>
		/// Walks the commits that the filter includes, in the order it sorts them by.
		/// </summary>
		IGitICommitLog QueryBy(IGitCommitFilter filter);
	}
}
