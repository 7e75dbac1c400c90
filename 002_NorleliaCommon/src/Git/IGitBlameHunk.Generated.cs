/*
 * Describes one blame hunk: LineCount lines with a final and an initial side, each having its own
 * commit, signature and start line, plus the initial path and a typed Equals overload.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitBlameHunk {

		IGitCommit FinalCommit {
			get;
		}


		IGitSignature FinalSignature {
			get;
		}


		int FinalStartLineNumber {
			get; // Int32
		}


		IGitCommit InitialCommit {
			get;
		}


		string InitialPath {
			get; // String
		}


		IGitSignature InitialSignature {
			get;
		}


		int InitialStartLineNumber {
			get; // Int32
		}


		int LineCount {
			get; // Int32
		}

		bool ContainsLine(Int32 line);
		bool Equals(IGitBlameHunk other);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
