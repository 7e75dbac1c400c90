namespace Norlelia.Common.Git
{
    /// <summary>
    /// Features compiled into the native git library.
    /// </summary>
    public enum GitBuiltInFeatures
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Thread support
        /// </summary>
        Threads,

        /// <summary>
        /// Only HTTP(S)
        /// </summary>
        Https,

        /// <summary>
        /// Only SSH
        /// </summary>
        Ssh,

        /// <summary>
        /// Nanosecond precision for timestamps
        /// </summary>
        NSec
    }
}
