/*
 * Repository commands that take the repository as their first argument: checkout, fetch, move,
 * pull, remove, stage and unstage. Most come as sets of overloads, a short form plus forms that
 * add options or flags. Most checkouts return an IGitBranch, Pull returns an IGitMergeResult, and
 * the other methods return nothing.
 */
using System.Collections.Generic;

namespace Norlelia.Common.Git {
	public interface IGitCommands {

		IGitBranch Checkout(IGitIRepository repository, string committishOrBranchSpec);

		IGitBranch Checkout(IGitIRepository repository, string committishOrBranchSpec, IGitCheckoutOptions options);

		IGitBranch Checkout(IGitIRepository repository, IGitBranch branch);

		IGitBranch Checkout(IGitIRepository repository, IGitBranch branch, IGitCheckoutOptions options);

		IGitBranch Checkout(IGitIRepository repository, IGitCommit commit);

		IGitBranch Checkout(IGitIRepository repository, IGitCommit commit, IGitCheckoutOptions options);

		/// <summary>
		/// Unlike the other checkouts, this one takes a tree, requires both options and a reflog
		/// head spec, and returns nothing.
		/// </summary>
		void Checkout(IGitIRepository repository, IGitTree tree, IGitCheckoutOptions checkoutOptions, string refLogHeadSpec);

		/// <summary>
		/// Fetch and Pull take IGitRepository, while every other method here takes IGitIRepository;
		/// these are distinct types, so a caller may need to hold both.
		/// </summary>
		void Fetch(IGitRepository repository, string remote, IEnumerable<string> refspecs, IGitFetchOptions options, string logMessage);

		void Move(IGitIRepository repository, string sourcePath, string destinationPath);

		void Move(IGitIRepository repository, IEnumerable<string> sourcePaths, IEnumerable<string> destinationPaths);

		IGitMergeResult Pull(IGitRepository repository, IGitSignature merger, IGitPullOptions options);

		void Remove(IGitIRepository repository, string path);

		void Remove(IGitIRepository repository, IEnumerable<string> paths);

		void Remove(IGitIRepository repository, string path, bool removeFromWorkingDirectory);

		void Remove(IGitIRepository repository, string path, bool removeFromWorkingDirectory, IGitExplicitPathsOptions explicitPathsOptions);

		/// <summary>
		/// Several paths can take removeFromWorkingDirectory only together with explicit path
		/// options; only the single-path form also has a version with just the flag.
		/// </summary>
		void Remove(IGitIRepository repository, IEnumerable<string> paths, bool removeFromWorkingDirectory, IGitExplicitPathsOptions explicitPathsOptions);

		void Stage(IGitIRepository repository, string path);

		void Stage(IGitIRepository repository, IEnumerable<string> paths);

		void Stage(IGitIRepository repository, string path, IGitStageOptions stageOptions);

		void Stage(IGitIRepository repository, IEnumerable<string> paths, IGitStageOptions stageOptions);

		void Unstage(IGitIRepository repository, string path);

		void Unstage(IGitIRepository repository, IEnumerable<string> paths);

		void Unstage(IGitIRepository repository, string path, IGitExplicitPathsOptions explicitPathsOptions);

		void Unstage(IGitIRepository repository, IEnumerable<string> paths, IGitExplicitPathsOptions explicitPathsOptions);
	}
}
