namespace Norlelia.Common.Git
{
    /// <summary>
    /// Result status of a merge operation.
    /// </summary>
    public enum GitMergeStatus
    {
        /// <summary>
        /// The status of this merge result is unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Checked out branch already contains the merged from branch and is up to date
        /// </summary>
        UpToDate = 1,

        /// <summary>
        /// Checked out branch already contains the merged-from branch and it is not needed to create a merge commit and the pointer can be moved forward (fast forwarded). This action ONLY alters checked out branch, workdir or index is not touched
        /// </summary>
        FastForward = 2,

        /// <summary>
        /// Checked out branch doesn't contain the merged-from branch, a merge commit has to be created to complete the operation (can be done automatically or manually based on value of CommitOnSuccess)
        /// </summary>
        NonFastForward = 3,

        /// <summary>
        /// Some conflicts were encountered during a merge, the result of the merge is only available in memory index and until the merge is completed (a merge commit is created), the merge remains pending and blocks certain operations from being performed
        /// </summary>
        Conflicts = 4,
    }
}
