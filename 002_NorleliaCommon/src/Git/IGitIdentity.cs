using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// The name and email that stand for the user, without a time.
	/// </summary>
	public interface IGitIdentity {

		string Name {
			get; // String
		}


		string Email {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
