using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	/// <summary>
	/// The notes of a repository.
	/// </summary>
	public interface IGitNoteCollection : IEnumerable<IGitNote>, System.Collections.IEnumerable {

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
