namespace Norlelia.Common.Git
{
    /// <summary>
    /// Kinds of remote completion.
    /// </summary>
    public enum GitRemoteCompletionType
    {
        /// <summary>
        /// Download of data completed
        /// </summary>
        Download = 0,

        /// <summary>
        /// Indexing of the received objects completed
        /// </summary>
        Indexing,

        /// <summary>
        /// An error occurred while receiving the data from the transport
        /// </summary>
        Error,
    }
}
