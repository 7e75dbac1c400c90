/*
 * Named filter with an enumerable of attribute entries and a typed Equals overload.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitFilter {

		IEnumerable<IGitFilterAttributeEntry> Attributes {
			get;
		}


		string Name {
			get; // String
		}

		bool Equals(object obj);
		bool Equals(IGitFilter other);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
