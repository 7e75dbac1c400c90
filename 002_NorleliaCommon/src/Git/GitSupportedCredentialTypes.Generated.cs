/*
 * Bit flags for credential kinds, so UsernamePassword | Default combines to 3.
 */
using System;

namespace Norlelia.Common.Git {
	[Flags]
	public enum GitSupportedCredentialTypes : int {
		UsernamePassword = 1,
		Default = 2
	}
}
