/*
 * Describes a symbolic reference read-only: its canonical name, flags for which kind of reference
 * it is, and the identifier it points to.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitSymbolicReference
	{
		string CanonicalName { get; }

		bool IsLocalBranch { get; }

		bool IsNote { get; }

		bool IsRemoteTrackingBranch { get; }

		bool IsTag { get; }

		string TargetIdentifier { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
