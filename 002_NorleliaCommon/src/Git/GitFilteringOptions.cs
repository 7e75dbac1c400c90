using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    public sealed class GitFilteringOptions : IGitFilteringOptions
    {
        /// <summary>
        /// Leaves HintPath null. Use the other constructor when a path is needed for attribute
        /// lookup.
        /// </summary>
        public GitFilteringOptions()
        {
        }

        public GitFilteringOptions(string hintPath)
        {
            HintPath = hintPath;
        }

        /// <summary>
        /// Path used for attribute lookup before the file is given a path on disk
        /// </summary>
        public string HintPath
        { get; set; }

        /// <summary>
        /// Binds to object.GetType, so it returns the runtime type without recursion.
        /// </summary>
        System.Type IGitFilteringOptions.GetType()
        {
            return GetType();
        }
    }
}
