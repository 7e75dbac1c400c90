using System;

namespace Norlelia.Common.Git.Interfaces {
	/// <summary>
	/// Marker type for the credentials of the current user.
	/// </summary>
	public interface IGitDefaultCredentials {
		Type GetType();
	}
}
