using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	/// <summary>
	/// The staging area: its entries by path and its conflicts.
	/// </summary>
	public interface IGitIndex : IEnumerable<IGitIndexEntry>, System.Collections.IEnumerable {

		IGitIndexEntry this[string path] {
			get;
		}


		IGitConflictCollection Conflicts {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
