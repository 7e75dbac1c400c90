namespace Norlelia.Common.Git
{
    /// <summary>
    /// Determines how submodules will be handled
    /// </summary>
    public enum GitSubmoduleRecurse
    {
        /// <summary>
        /// Do Not recurse and get submodules.
        /// </summary>
        No = 0,

        /// <summary>
        /// Recurse
        /// </summary>
        Yes = 1,

        /// <summary>
        /// Only recurse into a submodule if the repository has "submodule.R.recurse" in its configuration
        /// </summary>
        OnDemand = 2,

        /// <summary>
        /// Overrides any <see cref="GitSubmoduleRecurse"/> parent configuration
        /// </summary>
        Reset = 3,
    }
}
