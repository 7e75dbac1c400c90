namespace Norlelia.Common.Git
{
    /// <summary>
    /// Defined file modes for git
    /// </summary>
    public enum GitMode
    {
        /// <summary>
        /// Not a real mode.
        /// </summary>
        Nonexistent = 0,

        /// <summary>
        /// Directory mode.
        /// </summary>
        Directory = 1,

        /// <summary>
        /// Normal file mode.
        /// </summary>
        NonExecutableFile = 2,

        /// <summary>
        /// Non-executable group writable file mode.
        /// </summary>
        NonExecutableGroupWritableFile = 3,

        /// <summary>
        /// Normal executable file mode.
        /// </summary>
        ExecutableFile = 4,

        /// <summary>
        /// Symbolic link.
        /// </summary>
        SymbolicLink = 5,

        /// <summary>
        /// Special git link.
        /// </summary>
        GitLink = 6,
    }
}
