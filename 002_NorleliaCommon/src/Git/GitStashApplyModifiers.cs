namespace Norlelia.Common.Git
{
    /// <summary>
    /// Modifiers for applying a stash.
    /// </summary>
    public enum GitStashApplyModifiers
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Try to reinstate not only the working tree's changes, but also the index's changes.
        /// </summary>
        ReinstateIndex,
    }
}
