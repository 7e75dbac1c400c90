/*
 * Lists the kinds of entity change; the nonzero values 1, 2 and 4 are separate bits.
 */
using Norlelia.Common;
namespace Norlelia.Core.Entities
{
	public enum EntityChangeType
	{
		None = 0,
		Inserted = 1,
		Updated = 2,
		Deleted = 4
	}
}
