namespace Norlelia.Common.Git
{
    /// <summary>
    /// Status results of a stash apply operation.
    /// </summary>
    public enum GitStashApplyStatus
    {
        /// <summary>
        /// The stash has been successfully applied with no conflicts.
        /// </summary>
        Applied,

        /// <summary>
        /// The stash was applied, but there were conflicts.
        /// </summary>
        Conflicts,

        /// <summary>
        /// The specified stash was not found.
        /// </summary>
        NotFound,

        /// <summary>
        /// The stash cannot be applied because the working directory had uncommitted changes.
        /// </summary>
        UncommittedChanges,
    }
}
