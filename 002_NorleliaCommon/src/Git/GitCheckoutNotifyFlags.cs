namespace Norlelia.Common.Git
{
    /// <summary>
    /// Kinds of checkout notifications that need to occur.
    /// </summary>
    public enum GitCheckoutNotifyFlags
    {
        /// <summary>
        /// Normal response, don't notify. Let checkout make its decisions
        /// and use force options to determine which side to favor when
        /// a "conflict" is encountered.
        /// </summary>
        None,

        /// <summary>
        /// Return conflict notifications.
        /// </summary>
        Conflict,

        /// <summary>
        /// Return dirty notifications
        /// </summary>
        Dirty,

        /// <summary>
        /// Return notification when checkout updates a file from the git object database.
        /// </summary>
        Updated,

        /// <summary>
        /// Return notification when untracked files are encountered during checkout.
        /// </summary>
        Untracked,

        /// <summary>
        /// Return notification when ignored files are encountered during checkout.
        /// </summary>
        Ignored,
    }
}
