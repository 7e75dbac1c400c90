using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Push settings with no constructor. Every callback and ProxyOptions is null, CustomHeaders is
    /// null, and PackbuilderDegreeOfParallelism is 0 until assigned.
    /// </summary>
    public sealed class GitPushOptions : IGitPushOptions
    {
        /// <summary>
        /// Callback to be invoked when the libgit2 has to perform certificate check.
        /// </summary>
        public IGitHandlers_CertificateCheckHandler CertificateCheck
        { get; set; }

        /// <summary>
        /// Callback used to acquire credentials.
        /// </summary>
        public System.Func<string, string, GitSupportedCredentialTypes, IGitCredentials> CredentialsProvider
        { get; set; }

        /// <summary>
        /// Header extensions to add to the smart-HTTP requests
        /// </summary>
        public string[] CustomHeaders
        { get; set; }

        /// <summary>
        /// An optional callback to be invoked when negotiations are completed and pushing the pack begins.
        /// </summary>
        public IGitHandlers_PrePushHandler OnNegotiationCompletedBeforePush
        { get; set; }

        /// <summary>
        /// Callback used to notify revwalking progress of Packbuilder
        /// </summary>
        public IGitHandlers_PackBuilderProgressHandler OnPackBuilderProgress
        { get; set; }

        /// <summary>
        /// Callback used to notify each failed reference pushed to remote
        /// </summary>
        public IGitHandlers_PushStatusErrorHandler OnPushStatusError
        { get; set; }

        /// <summary>
        /// Callback used to notify the progress of the push operation
        /// </summary>
        public IGitHandlers_PushTransferProgressHandler OnPushTransferProgress
        { get; set; }

        /// <summary>
        /// Number of threads for parallel packing process.
        /// </summary>
        public int PackbuilderDegreeOfParallelism
        { get; set; }

        /// <summary>
        /// Options for connecting to the remote. If default, the proxy will be detected and used from the git config.
        /// </summary>
        public IGitProxyOptions ProxyOptions
        { get; set; }
    }
}
