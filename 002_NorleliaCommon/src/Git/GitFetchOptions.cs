using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git {
    /// <summary>
    /// Fetch settings. All callbacks, headers and ProxyOptions start as null, Depth starts at 0 and
    /// Prune at false.
    /// </summary>
    public sealed class GitFetchOptions : IGitFetchOptions {
        public GitFetchOptions() {
            // Auto is set explicitly because it is not the first member, so it would not be the
            // implicit default. Callers that leave TagFetchMode untouched get Auto rather than the
            // zero value.
            TagFetchMode = GitTagFetchMode.Auto;
        }

        /// <summary>
        /// Callback to be invoked when the libgit2 has to perform certificate check.
        /// </summary>
        public IGitHandlers_CertificateCheckHandler CertificateCheck
        { get; set; }

        /// <summary>
        /// Header extensions to add to the smart-HTTP requests
        /// </summary>
        public string[] CustomHeaders
        { get; set; }

        /// <summary>
        /// Depth of the fetch.
        /// </summary>
        public int Depth
        { get; set; }

        /// <summary>
        /// Callback used to transfer the progress of the transfer operation. Set to null to disable.
        /// </summary>
        public IGitHandlers_ProgressHandler OnProgress
        { get; set; }

        /// <summary>
        /// Options for connecting to the remote. If default, the proxy will be detected and used from the git config.
        /// </summary>
        public IGitProxyOptions ProxyOptions
        { get; set; }

        /// <summary>
        /// Perform a prune after the fetch or not.
        /// </summary>
        public bool Prune
        { get; set; }

        /// <summary>
        /// Callback used to notify that a transfer is completed.
        /// </summary>
        public IGitHandlers_RepositoryOperationCompleted RepositoryOperationCompleted
        { get; set; }

        /// <summary>
        /// Callback used to notify that a transfer is about to start.
        /// </summary>
        public IGitHandlers_RepositoryOperationStarting RepositoryOperationStarting
        { get; set; }

        /// <summary>
        /// Whether to download tags present at the remote or not
        /// </summary>
        public GitTagFetchMode TagFetchMode
        { get; set; }

        /// <summary>
        /// Callback used to acquire credentials.
        /// </summary>
        public System.Func<string, string, GitSupportedCredentialTypes, IGitCredentials> CredentialsProvider
        { get; set; }

        /// <summary>
        /// Callback used to notify progress during the network transfer.
        /// </summary>
        public IGitHandlers_TransferProgressHandler OnTransferProgress
        { get; set; }

        /// <summary>
        /// Callback used when tips (branches and tags) are being downloaded.
        /// </summary>
        public IGitHandlers_UpdateTipsHandler OnUpdateTips
        { get; set; }
    }
}
