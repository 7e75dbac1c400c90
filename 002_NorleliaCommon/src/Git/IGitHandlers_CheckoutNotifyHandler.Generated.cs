/*
 * Delegate-shaped checkout notifier: Invoke takes a path and notify flags and returns a bool, and
 * the remaining members match a .NET delegate's for a wrapper to pass through.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitHandlers_CheckoutNotifyHandler {

		System.Reflection.MethodInfo Method {
			get;
		}

		object Target {
			get;
		}

		object Clone();

		object DynamicInvoke(params object[] args);

		bool EndInvoke(IAsyncResult result);

		bool Equals(object obj);

		int GetHashCode();

		Delegate[] GetInvocationList();

		void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context);

		Type GetType();
		bool Invoke(string path, GitCheckoutNotifyFlags notifyFlags);

		string ToString();
	}
}
