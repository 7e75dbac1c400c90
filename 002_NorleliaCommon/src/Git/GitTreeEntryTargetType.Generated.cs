/*
 * Kind of target a tree entry has; a value that is never set is 0, Blob.
 */
namespace Norlelia.Common.Git {
	public enum GitTreeEntryTargetType : int {
		Blob = 0,
		Tree = 1,
		GitLink = 2
	}
}
