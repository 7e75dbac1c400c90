namespace Norlelia.Common.Git
{
    /// <summary>
    /// Modifiers for storing a stash.
    /// </summary>
    public enum GitStashModifiers
    {
        /// <summary>
        /// Default. All files are stashed.
        /// </summary>
        Default = 0,

        /// <summary>
        /// All changes already added to the index are left intact in the working directory.
        /// </summary>
        KeepIndex = 1,

        /// <summary>
        /// Untracked files are also stashed and then cleaned up from the working directory.
        /// </summary>
        IncludeUntracked = 2,

        /// <summary>
        /// Ignored files are also stashed and then cleaned up from the working directory.
        /// </summary>
        IncludeIgnored = 3,
    }
}
