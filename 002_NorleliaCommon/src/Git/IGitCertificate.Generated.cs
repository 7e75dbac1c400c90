/*
 * Certificate marker with only object's members, so any class fits it.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCertificate {

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
