/*
 * Declares operations on an index held in memory: adding workdir paths, removing entries, clearing
 * it and an explicit Write, along with Count and a merge-state flag.
 */
namespace Norlelia.Common.Git
{
	using System;

	/// <summary>
	/// Represents an in-memory Git index
	/// </summary>
	public interface IGitTransientIndex
	{
		int Count { get; }
		bool IsFullyMerged { get; }

		void Add(string pathInTheWorkdir);
		void Clear();
		void Dispose();
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		void Remove(string indexEntryPath);
		string ToString();

		void Write();
	}
}
