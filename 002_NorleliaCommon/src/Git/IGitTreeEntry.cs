namespace Norlelia.Common.Git
{
	using System;

	/// <summary>
	/// One named entry inside a tree.
	/// </summary>
	public interface IGitTreeEntry
	{
		/// <summary>
		/// Name holds only the last segment, while Path is relative to the root tree.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the filemode of the underlying object.
		/// </summary>
		GitMode Mode { get; }

		/// <summary>
		/// The path of this entry relative to the root <see cref="IGitTree"/>.
		/// </summary>
		string Path { get; }

		/// <summary>
		/// Gets the target of this entry.
		/// </summary>
		IGitGitObject Target { get; }

		/// <summary>
		/// Gets the type of the target of the tree entry.
		/// <para>
		/// If the target of an entry is a submodule, then the type is GitObjectType.Commit.
		/// </para>
		/// </summary>
		GitTreeEntryTargetType TargetType { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
