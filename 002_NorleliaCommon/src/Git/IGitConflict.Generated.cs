/*
 * Three index entries for one conflict, ancestor, ours and theirs, with a typed Equals overload.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitConflict {

		IGitIndexEntry Ancestor {
			get;
		}


		IGitIndexEntry Ours {
			get;
		}


		IGitIndexEntry Theirs {
			get;
		}

		bool Equals(object obj);
		bool Equals(IGitConflict other);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
