/*
 * Conflicts that can be enumerated or looked up by path string, plus collections of index name
 * entries and of resolved conflicts.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitConflictCollection : IEnumerable<IGitConflict>, System.Collections.IEnumerable {

		IGitConflict this[string path] {
			get;
		}


		IGitIndexNameEntryCollection Names {
			get;
		}


		IGitIndexReucEntryCollection ResolvedConflicts {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
