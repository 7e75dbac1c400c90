/*
 * Describes one entry of a tree definition by mode, target id and target type, and adds a typed
 * Equals overload.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitTreeEntryDefinition
	{
		GitMode Mode { get; }
		IGitObjectId TargetId { get; }
		GitTreeEntryTargetType TargetType { get; }

		bool Equals(object obj);
		bool Equals(IGitTreeEntryDefinition other);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
