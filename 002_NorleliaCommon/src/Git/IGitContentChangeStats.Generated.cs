/*
 * Read-only int counts of the lines added and deleted in a change.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitContentChangeStats {

		int LinesAdded {
			get; // Int32
		}


		int LinesDeleted {
			get; // Int32
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
