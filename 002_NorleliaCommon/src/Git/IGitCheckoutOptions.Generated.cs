/*
 * Checkout settings: modifier and notify flags, a notify callback that returns a bool for each
 * path, and a progress callback given step counts.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCheckoutOptions {

		GitCheckoutModifiers CheckoutModifiers {
			get;
		}


		GitCheckoutNotifyFlags CheckoutNotifyFlags {
			get;
		}


		IGitHandlers_CheckoutNotifyHandler OnCheckoutNotify {
			get;
		}


		IGitHandlers_CheckoutProgressHandler OnCheckoutProgress {
			get;
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
