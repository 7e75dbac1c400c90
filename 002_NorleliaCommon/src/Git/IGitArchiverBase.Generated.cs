/*
 * Restates only object's public members, so any class satisfies it without extra code.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitArchiverBase {

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
