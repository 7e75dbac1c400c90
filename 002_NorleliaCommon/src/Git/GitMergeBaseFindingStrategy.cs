namespace Norlelia.Common.Git
{
    /// <summary>
    /// <see href="https://git-scm.com/docs/git-merge-base"/>
    /// </summary>
    public enum GitMergeBaseFindingStrategy
    {
        /// <summary>
        /// Given two commits A and B, find a merge base between A and B.
        /// </summary>
        Standard = 0,

        /// <summary>
        /// Given three or more commits A, B, C, . . ., X, Y, find a merge that is better than, or as good as, any other merge bases for the given commits.
        /// </summary>
        Octopus = 1,
    }
}
