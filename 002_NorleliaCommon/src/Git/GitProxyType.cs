using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Git proxy options.
    /// </summary>
    public enum GitProxyType
    {
        /// <summary>
        /// Do not attempt to connect through a proxy
        /// </summary>
        None,
        /// <summary>
        /// Try to auto-detect the proxy from the git configuration.
        /// </summary>
        Auto,
        /// <summary>
        /// Connect via a specific proxy.
        /// </summary>
        Specified,
    }
}
