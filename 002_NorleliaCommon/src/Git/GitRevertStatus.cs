namespace Norlelia.Common.Git
{
    /// <summary>
    /// Status results of a revert operation
    /// </summary>
    public enum GitRevertStatus
    {
        /// <summary>
        /// The commit has been reverted and no conflicts were found.
        /// </summary>
        Reverted,

        /// <summary>
        /// The commit was not reverted, as it conflicted with the working directory.
        /// The conflict has been returned in the working directory.
        /// </summary>
        Conflicts,

        /// <summary>
        /// Nothing to revert
        /// </summary>
        NothingToRevert,
    }
}
