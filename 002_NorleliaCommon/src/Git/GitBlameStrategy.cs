namespace Norlelia.Common.Git
{
    /// <summary>
    ///   Strategy used for blame.
    /// </summary>
    public enum GitBlameStrategy
    {
        /// <summary>
        ///   Normal blame algorithm.
        /// </summary>
        Default = 0,
    }
}
