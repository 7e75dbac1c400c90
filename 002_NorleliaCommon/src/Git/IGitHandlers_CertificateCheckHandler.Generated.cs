/*
 * Delegate-shaped certificate check: Invoke takes the certificate, a validity flag and the host,
 * and returns a bool. The other members match those a .NET delegate exposes, so an implementation
 * can forward each one to a wrapped delegate.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitHandlers_CertificateCheckHandler {

		System.Reflection.MethodInfo Method {
			get;
		}

		object Target {
			get;
		}

		IAsyncResult BeginInvoke(IGitCertificate certificate, bool valid, string host, System.AsyncCallback callback, object @object);

		object Clone();

		object DynamicInvoke(params object[] args);

		bool EndInvoke(IAsyncResult result);

		bool Equals(object obj);

		int GetHashCode();

		Delegate[] GetInvocationList();

		void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context);

		Type GetType();
		bool Invoke(IGitCertificate certificate, bool valid, string host);

		string ToString();
	}
}
