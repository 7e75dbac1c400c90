using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    public sealed class GitStashApplyOptions : IGitStashApplyOptions
    {
        /// <summary>
        /// Determines how modified files that do not conflict will be merged into the working tree.
        /// </summary>
        public GitStashApplyModifiers ApplyModifiers
        { get; set; }

        /// <summary>
        /// Options to use when writing files to the working directory.
        /// </summary>
        public IGitCheckoutOptions CheckoutOptions
        { get; set; }

        /// <summary>
        /// Optional callback to notify the consumer of application progress
        /// </summary>
        public IGitHandlers_StashApplyProgressHandler ProgressHandler
        { get; set; }

        /// <summary>
        /// CheckoutOptions and ProgressHandler stay null unless set. Only ApplyModifiers gets an
        /// explicit value.
        /// </summary>
        public GitStashApplyOptions()
        {
            // Default (0) applies only working-tree changes. ReinstateIndex must be requested
            // explicitly.
            ApplyModifiers = GitStashApplyModifiers.Default;
        }

        /// <summary>
        /// Returns the runtime type through object.GetType, not by recursing into itself.
        /// </summary>
        System.Type IGitStashApplyOptions.GetType()
        {
            return GetType();
        }
    }
}
