namespace Norlelia.Common.Git
{
    /// <summary>
    ///  Specifies how the merge should handle fast forwards
    /// </summary>
    public enum GitFastForwardStrategy
    {
        /// <summary>
        /// Fast-forward is done when possible.
        /// </summary>
        Default = 0,

        /// <summary>
        /// No fast-forward will take place; a merge commit is always created.
        /// </summary>
        NoFastForward = 1,

        /// <summary>
        /// Only fast-forward merges are performed.
        /// </summary>
        FastForwardOnly = 2,
    }
}
