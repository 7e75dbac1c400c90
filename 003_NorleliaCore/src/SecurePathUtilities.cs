namespace Norlelia.Core
{
    using System;
    using IO;
    using Common;

    /// <summary>
    /// Secure path utilities.
    /// </summary>
    internal class SecurePathUtilities : ISecurePathUtilities
    {
        #region Fields: Private

        private readonly ITempDirectoryInfo _tempDirectoryInfo;

        #endregion

        #region Constructors: Public

        /// <summary>
        /// Initializes new instance of <see cref="SecurePathUtilities"/>.
        /// </summary>
        /// <param name="tempDirectoryInfo">Info about temp directory.</param>
        public SecurePathUtilities(ITempDirectoryInfo tempDirectoryInfo) {
            ValidateUtilities.CheckArgumentNull(tempDirectoryInfo, "tempDirectoryInfo");
            _tempDirectoryInfo = tempDirectoryInfo;
        }

        /// <summary>
        /// Initializes new instance of <see cref="SecurePathUtilities"/> with the registered temp directory info.
        /// </summary>
        public SecurePathUtilities() : this(CoreApiContainer.Resolve<ITempDirectoryInfo>()) {
        }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Removes local temp path from string.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>Modified message.</returns>
        public string RemoveLocalTempPath(string message) {
            // Every occurrence of the temp directory path is removed, so messages shown to users
            // do not reveal the server's local paths. The match is ordinal and case-sensitive, so
            // a path written in a different case stays in the message.
            ValidateUtilities.CheckArgumentNullOrEmpty(message, "message");
            string localPath = _tempDirectoryInfo.GetTempDirectoryPath();
            return message.Replace(localPath, String.Empty);
        }

        #endregion
    }
}
