/*
 * Reports build information: built-in features, an informational version string, and the two
 * commit SHA strings.
 */
namespace Norlelia.Common.Git
{
	using System;

	public interface IGitVersion
	{
		GitBuiltInFeatures Features { get; }
		string InformationalVersion { get; }
		string LibGit2CommitSha { get; }
		string LibGit2SharpCommitSha { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
