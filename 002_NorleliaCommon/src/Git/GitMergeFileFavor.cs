namespace Norlelia.Common.Git
{
    /// <summary>
    ///   Options for merge file favor.
    /// </summary>
    public enum GitMergeFileFavor
    {
        /// <summary>
        ///   When a region of a file is changed in both branches, a conflict will be recorded in the
        ///   index so that a checkout can create a merge file to be left in the working directory.
        /// </summary>
        Normal = 0,

        /// <summary>
        ///   When a region of a file is changed in both branches, the file created in the index will contain the “our”
        ///   side of any conflicting region. The index will not record a conflict.
        /// </summary>
        Ours,

        /// <summary>
        ///   When a region of a file is changed in both branches, the file created in the index will contain the “their”
        ///   side of any conflicting region. The index will not record a conflict.
        /// </summary>
        Theirs,

        /// <summary>
        ///   When a region of a file is changed in both branches, the file created in the index will contain each unique line from each side,
        ///   which has the result of combining both files. The index will not record a conflict.
        /// </summary>
        Union,
    }
}
