using System;

namespace Norlelia.Common.Git.Interfaces {
	/// <summary>
	/// Checkout settings shared by merges and checkouts.
	/// </summary>
	public interface IGitMergeAndCheckoutOptionsBase {

		GitCheckoutNotifyFlags CheckoutNotifyFlags {
			get;
		}


		GitCheckoutFileConflictStrategy FileConflictStrategy {
			get;
		}


		IGitHandlers_CheckoutNotifyHandler OnCheckoutNotify {
			get;
		}


		IGitHandlers_CheckoutProgressHandler OnCheckoutProgress {
			get;
		}

		Type GetType();
	}
}
