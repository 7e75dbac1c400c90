/*
 * Blame settings: MinLine to MaxLine, a strategy, and StartingAt and StoppingAt typed as object,
 * so the compiler accepts any value there.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitBlameOptions {

		int MaxLine {
			get; // Int32
		}


		int MinLine {
			get; // Int32
		}


		object StartingAt {
			get; // System.Object
		}


		object StoppingAt {
			get; // System.Object
		}


		GitBlameStrategy Strategy {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
