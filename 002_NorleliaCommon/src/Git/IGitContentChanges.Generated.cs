/*
 * Result of comparing two blobs through IGitDiff.Compare: added and deleted lines as mutable
 * List<IGitLine>, their int counts, a binary flag and the patch text.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitContentChanges {

		List<IGitLine> AddedLines {
			get;
		}


		List<IGitLine> DeletedLines {
			get;
		}


		bool IsBinaryComparison {
			get; // Boolean
		}


		int LinesAdded {
			get; // Int32
		}


		int LinesDeleted {
			get; // Int32
		}


		string Patch {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
