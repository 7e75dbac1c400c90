/*
 * Declares only the four object members and adds nothing else.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitIgnore {

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
