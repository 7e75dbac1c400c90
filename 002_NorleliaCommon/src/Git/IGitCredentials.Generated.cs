/*
 * Credential marker returned by credential callbacks; it declares only GetType.
 */
using System;

namespace Norlelia.Common.Git {
	public interface IGitCredentials {
		Type GetType();
	}
}
