/*
 * Result of comparing trees: it enumerates every entry change, can be disposed, and offers Count
 * plus one filtered sequence per change kind.
 */
namespace Norlelia.Common.Git
{
	using System;
	using System.Collections.Generic;

	public interface IGitTreeChanges : IEnumerable<IGitTreeEntryChanges>, IDisposable
	{
		/// <summary>
		/// Each property here yields the subset of changes named by its kind, such as Added or
		/// Renamed.
		/// </summary>
		IEnumerable<IGitTreeEntryChanges> Added { get; }
		IEnumerable<IGitTreeEntryChanges> Conflicted { get; }
		IEnumerable<IGitTreeEntryChanges> Copied { get; }
		int Count { get; }
		IEnumerable<IGitTreeEntryChanges> Deleted { get; }
		IEnumerable<IGitTreeEntryChanges> Modified { get; }
		IEnumerable<IGitTreeEntryChanges> Renamed { get; }
		IEnumerable<IGitTreeEntryChanges> TypeChanged { get; }
		IEnumerable<IGitTreeEntryChanges> Unmodified { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
