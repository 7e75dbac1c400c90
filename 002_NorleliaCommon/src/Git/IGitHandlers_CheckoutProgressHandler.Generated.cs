/*
 * Delegate-shaped progress callback: Invoke gets a path with completed and total step counts and
 * returns nothing. BeginInvoke and EndInvoke form the matching begin/end pair, and the rest match
 * .NET delegate members for a wrapper to forward.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitHandlers_CheckoutProgressHandler  {

		System.Reflection.MethodInfo Method {
			get;
		}

		object Target {
			get;
		}

		IAsyncResult BeginInvoke(string path, int completedSteps, int totalSteps, System.AsyncCallback callback, object @object);

		object Clone();

		object DynamicInvoke(params object[] args);

		void EndInvoke(System.IAsyncResult result);

		bool Equals(object obj);

		int GetHashCode();

		Delegate[] GetInvocationList();

		void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context);

		Type GetType();
		void Invoke(string path, int completedSteps, int totalSteps);

		string ToString();
	}
}
