using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// Identifies a git object by its sha.
	/// </summary>
	public interface IGitObjectId {

		string Sha {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
