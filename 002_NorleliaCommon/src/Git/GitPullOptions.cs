using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    public sealed class GitPullOptions : IGitPullOptions
    {
        /// <summary>
        /// Both nested option objects are created up front, so callers can set their fields without
        /// null checks. They start with the Auto tag mode and commit-on-success defaults.
        /// </summary>
        public GitPullOptions()
        {
            FetchOptions = new GitFetchOptions();
            MergeOptions = new GitMergeOptions();
        }

        /// <summary>
        /// Options when fetching, including proxy, certificates and the credentials provider
        /// </summary>
        public IGitFetchOptions FetchOptions
        { get; set; }

        /// <summary>
        /// Options used when merging
        /// </summary>
        public IGitMergeOptions MergeOptions
        { get; set; }
    }
}
