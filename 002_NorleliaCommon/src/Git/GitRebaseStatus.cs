namespace Norlelia.Common.Git
{
    /// <summary>
    /// Status results of a rebase operation
    /// </summary>
    public enum GitRebaseStatus
    {
        /// <summary>
        /// The rebase operation is complete, no conflicts were found.
        /// </summary>
        Complete,

        /// <summary>
        /// The current commit has conflicts.  The conflicts are already reflected on the working directory.
        /// </summary>
        Conflicts,

        /// <summary>
        /// An early stop was requested by the implementor's callback.
        /// </summary>
        Stop,
    }
}
