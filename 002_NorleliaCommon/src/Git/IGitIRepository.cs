using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// Declares only the object members; IGitCommands takes it for the operations other than
	/// Fetch and Pull.
	/// </summary>
	public interface IGitIRepository {

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
