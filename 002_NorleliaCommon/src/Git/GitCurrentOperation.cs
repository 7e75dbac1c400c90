namespace Norlelia.Common.Git
{
    /// <summary>
    /// The current operation that is happening within the repository
    /// </summary>
    public enum GitCurrentOperation
    {
        /// <summary>
        /// No operation currently in progress
        /// </summary>
        None,

        /// <summary>
        /// A merge
        /// </summary>
        Merge,

        /// <summary>
        /// A revert
        /// </summary>
        Revert,

        /// <summary>
        /// A sequence of reverts
        /// </summary>
        RevertSequence,

        /// <summary>
        /// A cherry-pick
        /// </summary>
        CherryPick,

        /// <summary>
        /// A sequence of cherry-picks
        /// </summary>
        CherryPickSequence,

        /// <summary>
        /// A bisect
        /// </summary>
        Bisect,

        /// <summary>
        /// A rebase
        /// </summary>
        Rebase,

        /// <summary>
        /// An interactive rebase
        /// </summary>
        RebaseInteractive,

        /// <summary>
        /// A rebase merge
        /// </summary>
        RebaseMerge,

        /// <summary>
        /// Applying patches from a mailbox
        /// </summary>
        ApplyMailbox,

        /// <summary>
        /// Applying patches from a mailbox or a rebase
        /// </summary>
        ApplyMailboxOrRebase,
    }
}
