/*
 * Holds one read-only filter definition string, the item type of IGitFilter.Attributes.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitFilterAttributeEntry {

		string FilterDefinition {
			get; // String
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
