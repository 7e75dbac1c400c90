namespace Norlelia.Common.Git
{
    /// <summary>
    /// Level of category for global logging handler
    /// </summary>
    public enum GitLogLevel
    {
        /// <summary>
        /// The none.
        /// </summary>
        None = 0,

        /// <summary>
        /// The fatal.
        /// </summary>
        Fatal,

        /// <summary>
        /// The error.
        /// </summary>
        Error,

        /// <summary>
        /// The warning.
        /// </summary>
        Warning,

        /// <summary>
        /// The information.
        /// </summary>
        Info,

        /// <summary>
        /// The debug.
        /// </summary>
        Debug,

        /// <summary>
        /// The trace.
        /// </summary>
        Trace
    }
}
