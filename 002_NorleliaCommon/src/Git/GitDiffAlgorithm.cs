namespace Norlelia.Common.Git
{
    /// <summary>
    ///   Options to control the algorithm used to generate a diff.
    /// </summary>
    public enum GitDiffAlgorithm
    {
        /// <summary>
        /// Basic
        /// </summary>
        Myers = 0,

        /// <summary>
        /// Spends extra time to make sure that the smallest possible diff patch is produced.
        /// </summary>
        Minimal,

        /// <summary>
        /// Modification of the Myers algorithm to try to avoid worst cases and generates a more human friendly diff.
        /// </summary>
        Patience,
    }
}
