/*
 * Exposes a read-only Init flag for options used when updating submodules.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitSubmoduleUpdateOptions
	{
		bool Init { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
