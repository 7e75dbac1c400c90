/*
 * Flags for record rights where each change-right value includes its base right, so
 * CanChangeEditRight is 8 | 4 = 12 and carries CanEdit; All is 3 | 12 | 48 = 63, every bit set.
 */
using Norlelia.Common;
using Norlelia.Core.Entities;
namespace Norlelia.Core.DB
{
	[System.Flags]
	public enum SchemaRecordRightLevels
	{
		None = 0,
		CanRead = 1,
		CanChangeReadRight = 2 | CanRead,
		CanEdit = 4,
		CanChangeEditRight = 8 | CanEdit,
		CanDelete = 16,
		CanChangeDeleteRight = 32 | CanDelete,
		All = CanChangeReadRight | CanChangeEditRight | CanChangeDeleteRight
	}
}
