namespace Norlelia.Common.Git
{
    /// <summary>
    /// Modifiers for checkout.
    /// </summary>
    public enum GitCheckoutModifiers
    {
        /// <summary>
        /// Default
        /// </summary>
        None,

        /// <summary>
        /// Overwrite targets
        /// </summary>
        Force,
    }
}
