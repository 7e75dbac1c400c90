namespace Norlelia.Common.Git
{
    /// <summary>
    /// Remote redirect options.
    /// </summary>
    public enum GitRemoteRedirectMode
    {
        /// <summary>
        /// Do not follow any off-site redirects at any stage of the process
        /// </summary>
        None,

        /// <summary>
        /// Allow off-site redirects only upon the initial request, but not any subsequent request
        /// </summary>
        Initial,

        /// <summary>
        /// Allow redirects at any stage of the process
        /// </summary>
        All,
    }
}
