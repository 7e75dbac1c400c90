namespace Norlelia.Common.Git
{
    /// <summary>
    /// Stages of the pack builder.
    /// </summary>
    public enum GitHandlers_PackBuilderStage
    {
        /// <summary>
        /// Counting objects
        /// </summary>
        Counting = 0,

        /// <summary>
        /// Computing deltas
        /// </summary>
        Deltafying = 1,
    }
}
