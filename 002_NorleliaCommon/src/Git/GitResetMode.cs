namespace Norlelia.Common.Git
{
    /// <summary>
    /// Kinds of reset operation.
    /// </summary>
    public enum GitResetMode
    {
        /// <summary>
        /// Moves the head to the given commit.
        /// </summary>
        Soft,

        /// <summary>
        /// Soft plus resets the index to the commit
        /// </summary>
        Mixed,

        /// <summary>
        /// Mixed plus resets the working directory to contents of the commit
        /// </summary>
        Hard,
    }
}
