/*
 * Holds a username and password pair as read-only properties.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitUsernamePasswordCredentials
	{
		string Password { get; }
		string Username { get; }

		Type GetType();
	}
}
