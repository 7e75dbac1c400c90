/*
 * Read-only data on a finished rebase step: its commit, its step counts as longs, the step details
 * and a flag for an already-applied patch.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitAfterRebaseStepInfo {

		IGitCommit Commit {
			get;
		}


		long CompletedStepIndex {
			get; // Int64
		}


		IGitRebaseStepInfo StepInfo {
			get;
		}


		long TotalStepCount {
			get; // Int64
		}


		bool WasPatchAlreadyApplied {
			get; // Boolean
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
