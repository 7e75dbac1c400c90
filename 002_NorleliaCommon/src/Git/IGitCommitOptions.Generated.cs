/*
 * Commit settings; CommentaryChar, a nullable char, is the only member with a setter, so it alone
 * can change after creation.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCommitOptions {

		bool AllowEmptyCommit {
			get; // Boolean
		}


		bool AmendPreviousCommit {
			get; // Boolean
		}


		char? CommentaryChar {
			get; 
			set;
		}


		bool PrettifyMessage {
			get; // Boolean
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
