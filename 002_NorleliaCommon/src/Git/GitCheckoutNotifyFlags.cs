namespace Norlelia.Common.Git
{
    /// <summary>
    /// Kinds of checkout notifications that need to occur.
    /// </summary>
    [System.Flags]
    public enum GitCheckoutNotifyFlags
    {
        /// <summary>
        /// Normal response, don't notify. Let checkout make its decisions
        /// and use force options to determine which side to favor when
        /// a "conflict" is encountered.
        /// </summary>
        None = 0,

        /// <summary>
        /// Return conflict notifications.
        /// </summary>
        Conflict = (1 << 0),

        /// <summary>
        /// Return dirty notifications
        /// </summary>
        Dirty = (1 << 1),

        /// <summary>
        /// Return notification when checkout updates a file from the git object database.
        /// </summary>
        Updated = (1 << 2),

        /// <summary>
        /// Return notification when untracked files are encountered during checkout.
        /// </summary>
        Untracked = (1 << 3),

        /// <summary>
        /// Return notification when ignored files are encountered during checkout.
        /// </summary>
        Ignored = (1 << 4),
    }
}
