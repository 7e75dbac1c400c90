/*
 * Whitespace modes; a value that is never set is 0, which means IgnoreLeadingWhitespace, not
 * DontIgnoreWhitespace.
 */
namespace Norlelia.Common.Git {
	public enum GitWhitespaceMode : int {
		IgnoreLeadingWhitespace = 0,
		IgnoreAllWhitespace = 1,
		DontIgnoreWhitespace = 2
	}
}
