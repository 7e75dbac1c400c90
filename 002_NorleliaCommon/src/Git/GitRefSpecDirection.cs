namespace Norlelia.Common.Git
{
    /// <summary>
    /// The direction of the reference specifications
    /// </summary>
    public enum GitRefSpecDirection
    {
        /// <summary>
        /// Fetch - The reference specification is for fetch operations (default)
        /// </summary>
        Fetch,
        /// <summary>
        /// Push - The reference specification is for push operations
        /// </summary>
        Push
    }
}
