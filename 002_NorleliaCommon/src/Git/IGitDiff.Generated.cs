/*
 * Compares two blobs into IGitContentChanges, or two trees into either IGitTreeChanges or an
 * IGitPatch. Each tree comparison has an overload restricted to a sequence of paths, and the blob
 * comparison has one that takes compare options.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitDiff {

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();

		IGitContentChanges Compare(IGitBlob oldBlob, IGitBlob newBlob);

		IGitContentChanges Compare(IGitBlob oldBlob, IGitBlob newBlob, IGitCompareOptions compareOptions);

		IGitTreeChanges CompareTreeChanges(IGitTree oldTree, IGitTree newTree);

		IGitTreeChanges CompareTreeChanges(IGitTree oldTree, IGitTree newTree, IEnumerable<string> paths);

		IGitPatch ComparePatch(IGitTree oldTree, IGitTree newTree);

		IGitPatch ComparePatch(IGitTree oldTree, IGitTree newTree, IEnumerable<string> paths);
	}
}
