namespace Norlelia.Common.Git
{
    /// <summary>
    /// Mode of the filter
    /// </summary>
    public enum GitFilterMode
    {
        /// <summary>
        /// Convert to workdir if reading blob
        /// </summary>
        Smudge,

        /// <summary>
        /// Convert to ODB if writing blob
        /// </summary>
        Clean,
    }
}
