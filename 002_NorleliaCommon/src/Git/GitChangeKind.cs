namespace Norlelia.Common.Git
{
    /// <summary>
    ///   What type of change has been applied to a file within a diff.
    /// </summary>
    public enum GitChangeKind
    {
        /// <summary>
        ///   The file has not been changed.
        /// </summary>
        Unmodified = 0,

        /// <summary>
        ///   The file has been added.
        /// </summary>
        Added,

        /// <summary>
        ///   The file has been deleted.
        /// </summary>
        Deleted,

        /// <summary>
        ///   The file has been modified.
        /// </summary>
        Modified,

        /// <summary>
        ///   The file has been renamed.
        /// </summary>
        Renamed,

        /// <summary>
        ///   The file has been copied.
        /// </summary>
        Copied,

        /// <summary>
        ///   The file is ignored in the repo.
        /// </summary>
        Ignored,

        /// <summary>
        ///   The file is untracked.
        /// </summary>
        Untracked,

        /// <summary>
        ///   The type of file has been changed.  This means that a file has
        ///   been removed, but along the same path another entry has
        ///   appeared.  This results in a "TypeChanged" entry.
        /// </summary>
        TypeChanged,

        /// <summary>
        ///   The file has not been able to be examined.
        /// </summary>
        Unreadable,

        /// <summary>
        ///   The file has been conflicted.
        /// </summary>
        Conflicted,
    }
}
