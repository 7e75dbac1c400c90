using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git {
    /// <summary>
    /// Defines a credential type to use the default user's credential.
    /// </summary>
    public sealed class GitDefaultCredentials : IGitDefaultCredentials, IGitCredentials {
        /// <summary>
        /// The inner call binds to object.GetType, so it returns the runtime type.
        /// </summary>
        System.Type IGitCredentials.GetType() {
            return GetType();
        }
    }

}
