namespace Norlelia.Common.Git
{
    /// <summary>
    ///   The different strategies for checkout conflicts.
    /// </summary>
    public enum GitCheckoutFileConflictStrategy
    {
        /// <summary>
        ///   Use the default behavior for handling file conflicts.
        /// </summary>
        Normal,

        /// <summary>
        ///   For conflicting files, checkout the "ours" version.
        /// </summary>
        Ours,

        /// <summary>
        ///   For conflicting files, checkout the "theirs" version.
        /// </summary>
        Theirs,

        /// <summary>
        ///   Write normal merge files for conflicts.
        /// </summary>
        Merge,

        /// <summary>
        ///   Write diff3 style merge files for conflicts.
        /// </summary>
        Diff3,
    }
}
