/*
 * Names fifteen submodule states as sequential int values 0 to 14 without [Flags], so OR-ing them
 * gives nothing meaningful: InHead | InIndex is 3, which is InConfig.
 */
namespace Norlelia.Common.Git {
	public enum GitSubmoduleStatus : int {
		Unmodified = 0,
		InHead = 1,
		InIndex = 2,
		InConfig = 3,
		InWorkDir = 4,
		IndexAdded = 5,
		IndexDeleted = 6,
		IndexModified = 7,
		WorkDirUninitialized = 8,
		WorkDirAdded = 9,
		WorkDirDeleted = 10,
		WorkDirModified = 11,
		WorkDirFilesIndexDirty = 12,
		WorkDirFilesModified = 13,
		WorkDirFilesUntracked = 14
	}
}
