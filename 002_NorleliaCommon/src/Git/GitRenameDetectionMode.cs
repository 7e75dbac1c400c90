namespace Norlelia.Common.Git
{
    /// <summary>
    /// Rename detection mode.
    /// </summary>
    public enum GitRenameDetectionMode
    {
        /// <summary>
        /// It uses the default settings, which proved to be good in most situations
        /// </summary>
        Default = 0,

        /// <summary>
        /// Detection is disabled
        /// </summary>
        None,

        /// <summary>
        /// Only exact renames are detected
        /// </summary>
        Exact,

        /// <summary>
        /// Will match renames based on similarity score
        /// </summary>
        Renames,

        /// <summary>
        /// Rename detection logic will also detect copies
        /// </summary>
        Copies,

        /// <summary>
        /// Harder copy detection logic will match the given files with any known unmodified files
        /// </summary>
        CopiesHarder,
    }
}
