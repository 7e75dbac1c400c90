/*
 * Describe settings: a strategy, a minimum abbreviated id length as int, and switches for long
 * format, first-parent-only walking and falling back to a commit id.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitDescribeOptions {

		bool AlwaysRenderLongFormat {
			get; // Boolean
		}


		int MinimumCommitIdAbbreviatedSize {
			get; // Int32
		}


		bool OnlyFollowFirstParent {
			get; // Boolean
		}


		GitDescribeStrategy Strategy {
			get;
		}


		bool UseCommitIdAsFallback {
			get; // Boolean
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
