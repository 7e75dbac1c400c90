using System;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Selects which areas a status query examines
    /// </summary>
    public enum GitStatusShowOption
    {
        /// <summary>
        /// Index and working directory changes should be shown
        /// </summary>
        IndexAndWorkDir = 0,

        /// <summary>
        /// Only the index should be examined.
        /// </summary>
        IndexOnly,

        /// <summary>
        /// Only the working directory should be examined.
        /// </summary>
        WorkDirOnly,
    }
}
