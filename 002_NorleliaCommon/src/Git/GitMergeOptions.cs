using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Merge settings. Only CommitOnSuccess and FastForwardStrategy get explicit values. Every
    /// other property keeps its zero value: false flags, a RenameThreshold and TargetLimit of 0,
    /// and the first member of each enum.
    /// </summary>
    public sealed class GitMergeOptions : IGitMergeOptions, IGitMergeAndCheckoutOptionsBase
    {
        public GitMergeOptions()
        {
            // A clean merge commits by default. Set this to false to leave the merge result
            // uncommitted.
            CommitOnSuccess = true;
            // Default is already the zero value. Assigning it keeps the intended behaviour visible
            // if the enum is ever renumbered.
            FastForwardStrategy = GitFastForwardStrategy.Default;
        }

        /// <summary>
        /// Flags for handling and reporting conflicts
        /// </summary>
        public GitCheckoutNotifyFlags CheckoutNotifyFlags
        { get; set; }

        /// <summary>
        /// Perform a commit, if the merge was able to complete without conflicts
        /// </summary>
        public bool CommitOnSuccess
        { get; set; }

        /// <summary>
        /// How the merge should proceed, if fast-forward is possible
        /// </summary>
        public GitFastForwardStrategy FastForwardStrategy
        { get; set; }

        /// <summary>
        /// Whether to stop the merge as soon as a conflict occurs
        /// </summary>
        public bool FailOnConflict
        { get; set; }

        /// <summary>
        /// Flags for handling conflicting content, when the checkout is not being forced and conflicts occur.
        /// </summary>
        public GitCheckoutFileConflictStrategy FileConflictStrategy
        { get; set; }

        /// <summary>
        /// Whether to detect renames.
        /// </summary>
        public bool FindRenames
        { get; set; }

        /// <summary>
        /// Ignore all whitespace differences
        /// </summary>
        public bool IgnoreWhitespaceChange
        { get; set; }

        /// <summary>
        /// Which side to bias toward when a conflict occurs, producing the regular conflicted entry, ours, theirs or the union of ours and theirs.
        /// </summary>
        public GitMergeFileFavor MergeFileFavor
        { get; set; }

        /// <summary>
        /// Optional callback on which files to notify for. Set to null for no callbacks.
        /// </summary>
        public IGitHandlers_CheckoutNotifyHandler OnCheckoutNotify
        { get; set; }

        /// <summary>
        /// Optional callback that is notified when checkout progress is made. Set to null for no callback.
        /// </summary>
        public IGitHandlers_CheckoutProgressHandler OnCheckoutProgress
        { get; set; }

        /// <summary>
        /// Amount of similarity to consider 2 files to be equal.
        /// </summary>
        /// <remarks>Value between 0-100 representing the similarity percentage</remarks>
        public int RenameThreshold
        { get; set; }

        /// <summary>
        /// Skips the REUC creation
        /// </summary>
        public bool SkipReuc
        { get; set; }

        /// <summary>
        /// Sets a limit on the amount of new filenames
        /// </summary>
        public int TargetLimit
        { get; set; }

        /// <summary>
        /// Explicit implementation for the shared merge and checkout interface. It returns the
        /// runtime type through object.GetType.
        /// </summary>
        System.Type IGitMergeAndCheckoutOptionsBase.GetType()
        {
            return GetType();
        }
    }
}
