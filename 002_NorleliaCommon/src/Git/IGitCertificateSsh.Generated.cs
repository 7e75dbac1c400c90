/*
 * SSH host key hashes as byte arrays, each paired with a Has flag for MD5 or SHA1.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCertificateSsh {

		bool HasMD5 {
			get; // Boolean
		}


		bool HasSHA1 {
			get; // Boolean
		}


		byte[] HashMD5 {
			get; // Byte[]
		}


		byte[] HashSHA1 {
			get; // Byte[]
		}

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
