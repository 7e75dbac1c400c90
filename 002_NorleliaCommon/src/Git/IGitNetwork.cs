using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// The repository's network access: its remotes.
	/// </summary>
	public interface IGitNetwork {

		IGitRemoteCollection Remotes {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
