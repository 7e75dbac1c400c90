namespace Norlelia.Common.Git
{
    /// <summary>
    /// Types of object.
    /// </summary>
    public enum GitObjectType
    {
        /// <summary>
        /// A commit object.
        /// </summary>
        Commit,

        /// <summary>
        /// A tree (directory listing) object.
        /// </summary>
        Tree,

        /// <summary>
        /// A file revision object.
        /// </summary>
        Blob,

        /// <summary>
        /// An annotated tag object.
        /// </summary>
        Tag,
    }
}
