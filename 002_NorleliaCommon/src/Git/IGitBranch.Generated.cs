/*
 * Read-only view of a branch: its canonical and friendly names, remote and tracking state, tip
 * commit, commit log, reference and upstream details, with an indexer that looks up a tree entry
 * by relative path.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitBranch {

		IGitICommitLog Commits {
			get;
		}


		string CanonicalName {
			get; // String
		}


		string FriendlyName {
			get; // String
		}


		IGitTreeEntry this[string relativePath] {
			get;
		}


		bool IsRemote {
			get; // Boolean
		}


		bool IsCurrentRepositoryHead {
			get; // Boolean
		}


		bool IsTracking {
			get; // Boolean
		}


		string RemoteName {
			get; // String
		}


		IGitReference Reference {
			get;
		}


		string UpstreamBranchCanonicalName {
			get; // String
		}


		IGitCommit Tip {
			get;
		}


		IGitBranch TrackedBranch {
			get;
		}


		IGitBranchTrackingDetails TrackingDetails {
			get;
		}

	}
}
