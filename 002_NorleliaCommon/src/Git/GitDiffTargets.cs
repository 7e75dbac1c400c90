using System;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Diff targets
    /// </summary>
    public enum GitDiffTargets
    {
        /// <summary>
        /// Diff target of a git index
        /// </summary>
        Index = 0,

        /// <summary>
        /// Diff target of the current working directory
        /// </summary>
        WorkingDirectory = 1,
    }
}
