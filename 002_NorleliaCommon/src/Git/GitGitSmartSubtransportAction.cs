using System;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Action parameter passed to the subtransport to specify which command
    /// is requesting a new stream.
    /// </summary>
    public enum GitGitSmartSubtransportAction
    {
        /// <summary>
        /// Retrieve a list of remote references.
        /// </summary>
        UploadPackList = 0,

        /// <summary>
        /// Fetch a pack file.
        /// RPC stream used for fetching and cloning.
        /// </summary>
        UploadPack = 1,

        /// <summary>
        /// Retrieve a list of references that have changed.
        /// </summary>
        ReceivePackList = 2,

        /// <summary>
        /// Push (upload) a pack file.
        /// RPC stream used for pushing data.
        /// </summary>
        ReceivePack = 3,
    }
}
