namespace Norlelia.Common.Git
{
    /// <summary>
    /// Submodule ignore rules
    /// </summary>
    public enum GitSubmoduleIgnore
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Don't include any untracked files
        /// </summary>
        Untracked = 1,

        /// <summary>
        /// Don't include any untracked or uncommitted changes, any changes in the index are still considered
        /// </summary>
        Dirty = 2,

        /// <summary>
        /// All changes are ignored.
        /// </summary>
        All = 3,

        /// <summary>
        /// Overrides all other submodule.*.ignore settings
        /// </summary>
        Reset = 4,
    }
}
