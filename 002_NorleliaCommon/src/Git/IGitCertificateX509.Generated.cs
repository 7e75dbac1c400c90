/*
 * Exposes one X509Certificate read-only; it does not extend IGitCertificate, so a class needs both
 * interfaces to serve as both.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Norlelia.Common.Git {
	public interface IGitCertificateX509 {

		X509Certificate Certificate {
			get; // System.Security.Cryptography.X509Certificates.X509Certificate
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
