/*
 * Delegate-shaped credential callback: Invoke takes the url, the username from the url and the
 * allowed GitSupportedCredentialTypes flags, where 3 allows both kinds, and returns
 * IGitCredentials, which EndInvoke also returns after BeginInvoke. Its types equal the Func in
 * IGitFetchOptions.CredentialsProvider.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitHandlers_CredentialsHandler {

		System.Reflection.MethodInfo Method {
			get;
		}

		object Target {
			get;
		}

		IAsyncResult BeginInvoke(string url, string usernameFromUrl, GitSupportedCredentialTypes types, System.AsyncCallback callback, object @object);

		object Clone();

		object DynamicInvoke(params object[] args);

		IGitCredentials EndInvoke(IAsyncResult result);

		bool Equals(object obj);

		int GetHashCode();

		Delegate[] GetInvocationList();

		void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context);

		Type GetType();
		IGitCredentials Invoke(string url, string usernameFromUrl, GitSupportedCredentialTypes types);

		string ToString();

	}
}
