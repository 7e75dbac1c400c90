/*
 * Tag mode read through IGitFetchOptions.TagFetchMode; a value that is never set is 0, Auto.
 */
namespace Norlelia.Common.Git {
	public enum GitTagFetchMode : int {
		Auto = 0,
		None = 1,
		All = 2
	}
}
