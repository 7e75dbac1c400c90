namespace Norlelia.Common.Git
{
    /// <summary>
    /// The operation to perform on a commit during a rebase.
    /// </summary>
    /// <remarks>Instructions document what to do to the commit during the rebase.</remarks>
    public enum GitRebaseStepOperation
    {
        /// <summary>
        /// 'pick' --- use commit.
        /// Use the given commit's patch and position in the history.
        /// </summary>
        Pick = 0,

        /// <summary>
        /// 'reword' --- use commit, but edit commit message.
        /// Use the commit, but stop to edit its message.
        /// </summary>
        Reword,

        /// <summary>
        /// 'edit' --- use commit, but stop for amending.
        /// Use the commit, but amend it.
        /// </summary>
        Edit,

        /// <summary>
        /// 'squash' --- use commit, but meld into previous commit.
        /// Meld the patch and commit message with the commit before it.
        /// </summary>
        Squash,

        /// <summary>
        /// 'fixup' --- like "squash", but discard this commit's log message.
        /// Like "squash", but discard the commit message.
        /// </summary>
        Fixup,
    }
}
