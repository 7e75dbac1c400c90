using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Options for a commit walk. No constructor is defined, so SortBy starts at None,
    /// FirstParentOnly at false, and both reachability properties at null.
    /// </summary>
    public sealed class GitCommitFilter : IGitCommitFilter
    {
        /// <summary>
        /// Takes a base commit object or reference name, for which it and its parents will be skipped
        /// </summary>
        public object ExcludeReachableFrom
        { get; set; }

        /// <summary>
        /// Only traverse the first parent of the specified object's ancestry
        /// </summary>
        public bool FirstParentOnly
        { get; set; }

        /// <summary>
        /// Takes a list or commit objects or reference names to walk from
        /// </summary>
        public object IncludeReachableFrom
        { get; set; }

        /// <summary>
        /// Determines how the commit list is sorted.
        /// </summary>
        public GitCommitSortStrategies SortBy
        { get; set; }

        /// <summary>
        /// Explicit implementation of the interface's GetType. The inner call binds to
        /// object.GetType, so it returns the runtime type and does not recurse.
        /// </summary>
        System.Type IGitCommitFilter.GetType()
        {
            return GetType();
        }
    }
}
