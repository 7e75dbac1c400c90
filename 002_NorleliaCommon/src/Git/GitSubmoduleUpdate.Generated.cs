/*
 * Lists the submodule update modes; a field of this type that is never set holds 0, which is
 * Unspecified.
 */
namespace Norlelia.Common.Git {
	public enum GitSubmoduleUpdate : int {
		Unspecified = 0,
		Checkout = 1,
		Rebase = 2,
		Merge = 3,
		None = 4,
		Reset = 5
	}
}
