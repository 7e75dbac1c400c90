namespace Norlelia.Common.Git
{
    /// <summary>
    /// Status results of a cherry pick operation
    /// </summary>
    public enum GitCherryPickStatus
    {
        /// <summary>
        /// The commit has been cherry picked and no conflicts were found.
        /// </summary>
        CherryPicked,

        /// <summary>
        /// The commit was not cherry picked, as it conflicted with the working directory.
        /// Any conflict has been returned.
        /// </summary>
        Conflicts,
    }
}
