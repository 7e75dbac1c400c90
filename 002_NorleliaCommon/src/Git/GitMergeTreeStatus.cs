namespace Norlelia.Common.Git
{
    /// <summary>
    /// Result status of a merge operation.
    /// </summary>
    public enum GitMergeTreeStatus
    {
        /// <summary>
        /// The merge operation succeeded
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// The merge operation encountered conflicts
        /// </summary>
        Conflicts,
    }
}
