using System;

namespace Norlelia.Common.Git
{
    /// <summary>
    ///   Flags to specify the sorting which a revwalk should perform.
    /// </summary>
    public enum GitCommitSortStrategies
    {
        /// <summary>
        ///   Sort the repository contents in no particular ordering;
        ///   this sorting is arbitrary, implementation-specific
        ///   and subject to change at any time.
        ///   This is the default sorting for new walkers.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Sort the repository contents in topological order
        ///   (parents before children).
        /// </summary>
        Topological = 1,

        /// <summary>
        ///   Sort the repository contents by commit time.
        /// </summary>
        Time = 2,

        /// <summary>
        ///   Iterate through the repository contents in reverse
        ///   order.
        /// </summary>
        Reverse = 4,
    }
}
