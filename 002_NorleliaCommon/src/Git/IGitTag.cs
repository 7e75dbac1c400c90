/*
 * Presents a tag read-only, linking its reference, its direct target and its peeled target, with
 * Annotation beside the IsAnnotated flag.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitTag
	{
		IGitTagAnnotation Annotation { get; }

		string CanonicalName { get; }

		string FriendlyName { get; }

		bool IsAnnotated { get; }

		IGitGitObject PeeledTarget { get; }

		IGitReference Reference { get; }

		IGitGitObject Target { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
