/*
 * Read-only tree view: entry count, id, SHA, a missing flag, and entries found by relative path.
 */
namespace Norlelia.Common.Git
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public interface IGitTree
	{
		int Count { get; }
		IGitObjectId Id { get; }
		bool IsMissing { get; }
		string Sha { get; }

		IGitTreeEntry this[string relativePath] { get; }

		bool Equals(object obj);
		bool Equals(IGitGitObject other);

		/// <summary>
		/// IGitTree does not extend IEnumerable, but foreach still works through this public
		/// GetEnumerator.
		/// </summary>
		IEnumerator<IGitTreeEntry> GetEnumerator();

		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
