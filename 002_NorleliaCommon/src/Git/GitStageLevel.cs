namespace Norlelia.Common.Git
{
    /// <summary>
    /// The stage being accessed.
    /// </summary>
    public enum GitStageLevel
    {
        /// <summary>
        /// A standard, staged change.
        /// </summary>
        Staged = 0,

        /// <summary>
        /// Common ancestor
        /// </summary>
        Ancestor,

        /// <summary>
        /// Our change
        /// </summary>
        Ours,

        /// <summary>
        /// Their change
        /// </summary>
        Theirs,
    }
}
