/*
 * Describes one changed entry as old and new pairs of path, mode, object id and existence, with
 * the change kind in Status.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitTreeEntryChanges
	{
		bool Exists { get; }
		GitMode Mode { get; }
		IGitObjectId Oid { get; }
		bool OldExists { get; }
		GitMode OldMode { get; }
		IGitObjectId OldOid { get; }
		string OldPath { get; }
		string Path { get; }
		GitChangeKind Status { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
