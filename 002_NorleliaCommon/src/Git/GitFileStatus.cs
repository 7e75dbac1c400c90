using System;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Descriptor of the status of a file.
    /// </summary>
    [Flags]
    public enum GitFileStatus
    {
        /// <summary>
        /// The file this represents does not exist.
        /// </summary>
        Nonexistent = 0x00000000,

        /// <summary>
        /// The file has not been altered.
        /// </summary>
        Unaltered = 0x00000000,

        /// <summary>
        /// Indicates that the file has been added to the staging area in the index.
        /// </summary>
        NewInIndex = 0x00000001,

        /// <summary>
        /// Indicates that the file has been modified in the staging area in the index.
        /// </summary>
        ModifiedInIndex = 0x00000002,

        /// <summary>
        /// Indicates that the file has been deleted in the staging area in the index.
        /// </summary>
        DeletedFromIndex = 0x00000004,

        /// <summary>
        /// Indicates that the file has been renamed in the staging area in the index.
        /// </summary>
        RenamedInIndex = 0x00000008,

        /// <summary>
        /// Indicates that the file exists and has a different type in the working directory than it does in the index.
        /// </summary>
        TypeChangeInIndex = 0x00000010,

        /// <summary>
        /// Indicates that the file is newly added to the working directory.
        /// </summary>
        NewInWorkdir = 0x00000080,

        /// <summary>
        /// Indicates that the file has been modified in the working directory.
        /// </summary>
        ModifiedInWorkdir = 0x00000100,

        /// <summary>
        ///     Indicates that the file has been deleted from the working directory.
        /// </summary>
        DeletedFromWorkdir = 0x00000200,

        /// <summary>
        /// Indicates that the file has had its type changed from a file to a directory or from a directory to a file in the working directory.
        /// </summary>
        TypeChangeInWorkdir = 0x00000400,

        /// <summary>
        /// Indicates that the file has been renamed in the working directory.
        /// </summary>
        RenamedInWorkdir = 0x00000800,

        /// <summary>
        /// Indicates that the file is unreadable in the working directory.
        /// </summary>
        Unreadable = 0x00001000,

        /// <summary>
        /// Indicates that the file is ignored in the working directory.
        /// </summary>
        Ignored = 0x00004000,

        /// <summary>
        /// Indicates that the file is in a conflicted state.
        /// </summary>
        Conflicted = 0x00008000,
    }
}
