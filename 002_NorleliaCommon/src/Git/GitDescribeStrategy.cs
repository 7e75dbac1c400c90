namespace Norlelia.Common.Git
{
    /// <summary>
    /// Reference lookup strategy for describing a commit
    /// </summary>
    public enum GitDescribeStrategy
    {
        /// <summary>
        /// Only match annotated tags.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Match everything under refs/tags/ (includes lightweight tags).
        /// </summary>
        Tags,

        /// <summary>
        /// Match everything under otherwise unmatched refs
        ///
        /// (includes branch heads, tags and remote heads).
        /// </summary>
        All,
    }
}
