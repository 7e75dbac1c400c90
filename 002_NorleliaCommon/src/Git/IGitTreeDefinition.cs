/*
 * Builder for a tree: entries are added or removed by path, and every Add, AddGitLink and Remove
 * returns an IGitTreeDefinition, so calls can be chained.
 */
namespace Norlelia.Common.Git
{
	using System;
	using System.Collections.Generic;

	public interface IGitTreeDefinition
	{
		IGitTreeEntryDefinition this[string treeEntryPath] { get; }

		/// <summary>
		/// This is the only Add that takes no target path.
		/// </summary>
		IGitTreeDefinition Add(IGitSubmodule submodule);
		IGitTreeDefinition Add(string targetTreeEntryPath, IGitTreeEntryDefinition treeEntryDefinition);
		IGitTreeDefinition Add(string targetTreeEntryPath, IGitTreeEntry treeEntry);
		IGitTreeDefinition Add(string targetTreeEntryPath, IGitTree tree);
		/// <summary>
		/// The blob, file path and object id overloads need an explicit GitMode; adding an existing
		/// entry, tree or entry definition takes none.
		/// </summary>
		IGitTreeDefinition Add(string targetTreeEntryPath, IGitBlob blob, GitMode mode);
		IGitTreeDefinition Add(string targetTreeEntryPath, string filePath, GitMode mode);
		IGitTreeDefinition Add(string targetTreeEntryPath, IGitObjectId id, GitMode mode);
		IGitTreeDefinition AddGitLink(string targetTreeEntryPath, IGitObjectId objectId);

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();

		IGitTreeDefinition Remove(IEnumerable<string> treeEntryPaths);
		IGitTreeDefinition Remove(string treeEntryPath);

		string ToString();
	}
}
