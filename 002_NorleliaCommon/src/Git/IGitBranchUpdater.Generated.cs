/*
 * Write-only fields for one branch update: each property has a setter and no getter.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitBranchUpdater {

		string Remote {
			set;
		}


		string TrackedBranch {
			set;
		}


		string UpstreamBranch {
			set;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
