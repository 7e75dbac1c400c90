namespace Norlelia.Common.Git
{
    /// <summary>
    /// The priority level of a git config file.
    /// </summary>
    public enum GitConfigurationLevel
    {
        /// <summary>
        /// System-wide configuration file in the ProgramData folder
        /// </summary>
        ProgramData,

        /// <summary>
        /// System-wide configuration file
        /// </summary>
        System,

        /// <summary>
        /// XDG compatible configuration file; typically ~/.config/git/config
        /// </summary>
        Xdg,

        /// <summary>
        /// User-specific configuration file (also called Global configuration file); ~/.gitconfig
        /// </summary>
        Global,

        /// <summary>
        /// Repository specific configuration file; $GIT_DIR/config
        /// </summary>
        Local,

        /// <summary>
        /// Worktree specific configuration file; $GIT_DIR/config.worktree
        /// </summary>
        Worktree,
    }
}
