namespace Norlelia.Common.Git {
	/// <summary>
	/// Merge settings. The checkout settings that merges share sit in IGitMergeAndCheckoutOptionsBase.
	/// </summary>
	public interface IGitMergeOptions {

		bool CommitOnSuccess {
			get; // Boolean
		}


		GitFastForwardStrategy FastForwardStrategy {
			get;
		}


		bool FailOnConflict {
			get; // Boolean
		}


		bool FindRenames {
			get; // Boolean
		}


		bool IgnoreWhitespaceChange {
			get; // Boolean
		}


		GitMergeFileFavor MergeFileFavor {
			get;
		}


		int RenameThreshold {
			get; // Int32
		}


		bool SkipReuc {
			get; // Boolean
		}


		int TargetLimit {
			get; // Int32
		}

	}
}
