/*
 * Read-only position of a rebase step, StepIndex out of TotalStepCount as longs, plus the step
 * details.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitBeforeRebaseStepInfo {

		long StepIndex {
			get; // Int64
		}


		IGitRebaseStepInfo StepInfo {
			get;
		}


		long TotalStepCount {
			get; // Int64
		}


		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
