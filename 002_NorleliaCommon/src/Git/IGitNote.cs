using System;

namespace Norlelia.Common.Git {
	/// <summary>
	/// A note attached to an object, under a notes namespace.
	/// </summary>
	public interface IGitNote {

		string Message {
			get; // String
		}


		string Namespace {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
