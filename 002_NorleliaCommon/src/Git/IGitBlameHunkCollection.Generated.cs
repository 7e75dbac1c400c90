/*
 * Blame hunks that can be enumerated in sequence, fetched by int index, or found by line number
 * through HunkForLine.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitBlameHunkCollection : IEnumerable<IGitBlameHunk>, System.Collections.IEnumerable {

		IGitBlameHunk this[Int32 idx] {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();

		IGitBlameHunk HunkForLine(Int32 line);
		string ToString();
	}
}
