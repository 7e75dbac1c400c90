/*
 * Clone settings: nested fetch options, the branch name, checkout, bare and submodule-recursion
 * flags, and a checkout progress callback.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCloneOptions {

		IGitFetchOptions FetchOptions {
			get;
		}


		string BranchName {
			get; // String
		}


		bool Checkout {
			get; // Boolean
		}


		bool IsBare {
			get; // Boolean
		}


		IGitHandlers_CheckoutProgressHandler OnCheckoutProgress {
			get;
		}


		bool RecurseSubmodules {
			get; // Boolean
		}



	}
}
