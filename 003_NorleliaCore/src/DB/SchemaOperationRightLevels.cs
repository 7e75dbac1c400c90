/*
 * Flags for the operation rights on a schema; the bits combine, and All is 1 | 2 | 4 | 8 = 15,
 * every right set.
 */
using Norlelia.Common;
using Norlelia.Core.Entities;
namespace Norlelia.Core.DB
{
	[System.Flags]
	public enum SchemaOperationRightLevels
	{
		None = 0,
		CanRead = 1,
		CanAppend = 2,
		CanEdit = 4,
		CanDelete = 8,
		All = CanRead | CanAppend | CanEdit | CanDelete
	}
}
