namespace Norlelia.Common.Git
{
    /// <summary>
    /// Stages reported through the stash-apply progress callback. Values start at None = 0 and
    /// increase by one, so inserting a member renumbers every member after it.
    /// </summary>
    public enum GitStashApplyProgress
    {
        /// <summary>
        /// No stage
        /// </summary>
        None = 0,

        /// <summary>
        /// Loading the stashed data from the object database
        /// </summary>
        LoadingStash,

        /// <summary>
        /// Analyzing the index created in the original stash
        /// </summary>
        AnalyzeIndex,

        /// <summary>
        /// Analyzing modified files
        /// </summary>
        AnalyzeModified,

        /// <summary>
        /// Analyzing untracked files
        /// </summary>
        AnalyzeUntracked,

        /// <summary>
        /// Checking out untracked files
        /// </summary>
        CheckoutUntracked,

        /// <summary>
        /// Checking out modified files
        /// </summary>
        CheckoutModified,

        /// <summary>
        /// Done
        /// </summary>
        Done
    }
}
