/*
 * Cherry-pick settings: five read-only booleans and an int Mainline; with no setters, the values
 * come only from the implementing class.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCherryPickOptions {
		
		bool CommitOnSuccess {
			get; // Boolean
		}


		bool FailOnConflict {
			get; // Boolean
		}


		bool FindRenames {
			get; // Boolean
		}


		bool IgnoreWhitespaceChange {
			get; // Boolean
		}


		int Mainline {
			get; // Int32
		}


		bool SkipReuc {
			get; // Boolean
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
