using System;
using Norlelia.Common.Git.Interfaces;

namespace Norlelia.Common.Git
{
    /// <summary>
    /// Defines credentials that contain a username and password.
    /// </summary>
    public sealed class GitUsernamePasswordCredentials : IGitCredentials, IGitUsernamePasswordCredentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GitUsernamePasswordCredentials"/> class.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="password">Password.</param>
        public GitUsernamePasswordCredentials(string username, string password)
        {
            // Null arguments become empty strings, so Username and Password are never null.
            Username = username ?? String.Empty;
            Password = password ?? String.Empty;
        }

        /// <summary>
        /// The password.
        /// </summary>
        public string Password
        {
            get;
        }

        /// <summary>
        /// The user name.
        /// </summary>
        public string Username
        {
            get;
        }

        /// <summary>
        /// Both explicit GetType implementations return the same runtime type. One exists for each
        /// interface that declares the member.
        /// </summary>
        Type IGitCredentials.GetType()
        {
            return GetType();
        }

        Type IGitUsernamePasswordCredentials.GetType()
        {
            return GetType();
        }
    }
}
