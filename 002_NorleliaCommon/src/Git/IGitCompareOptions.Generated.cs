/*
 * Diff settings: the algorithm, context and interhunk line counts as ints, switches for unmodified
 * entries and the indent heuristic, and nested similarity options.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCompareOptions {

		GitDiffAlgorithm Algorithm {
			get;
		}


		int ContextLines {
			get; // Int32
		}


		bool IncludeUnmodified {
			get; // Boolean
		}


		bool IndentHeuristic {
			get; // Boolean
		}


		int InterhunkLines {
			get; // Int32
		}


		IGitSimilarityOptions Similarity {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
