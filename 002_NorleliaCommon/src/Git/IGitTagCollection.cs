/*
 * Enumerable set of tags with lookup by name, creation and removal by instance or name. Add has
 * eight overloads, which differ in three ways: the target is an objectish string or an object, a
 * tagger and message are optional, and allowOverwrite is optional.
 */
namespace Norlelia.Common.Git
{
	using System;
	using System.Collections.Generic;

	public interface IGitTagCollection : IEnumerable<IGitTag>
	{
		IGitTag this[string name] { get; }

		IGitTag Add(string name, string objectish);
		IGitTag Add(string name, IGitGitObject target);
		IGitTag Add(string name, string objectish, bool allowOverwrite);
		IGitTag Add(string name, IGitGitObject target, bool allowOverwrite);
		/// <summary>
		/// Only the overloads that take a tagger and a message accept annotation data; the four
		/// before this one take neither.
		/// </summary>
		IGitTag Add(string name, string objectish, IGitSignature tagger, string message);
		IGitTag Add(string name, IGitGitObject target, IGitSignature tagger, string message);
		IGitTag Add(string name, string objectish, IGitSignature tagger, string message, bool allowOverwrite);
		IGitTag Add(string name, IGitGitObject target, IGitSignature tagger, string message, bool allowOverwrite);
		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		void Remove(IGitTag tag);
		void Remove(string name);
		string ToString();
	}
}
