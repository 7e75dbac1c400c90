/*
 * Read-only view of a tag annotation: its name, message and SHA, plus an IsMissing flag.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitTagAnnotation
	{
		bool IsMissing { get; }
		string Message { get; }
		string Name { get; }
		string Sha { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
