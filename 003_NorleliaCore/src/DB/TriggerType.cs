/*
 * Flags naming when a trigger fires, before or after an insert, update or delete. Each single
 * event is its own bit, and each combined member ORs those bits, so BeforeInsertUpdateDelete is 1
 * | 4 | 16 = 21 and AfterInsertUpdateDelete is 2 | 8 | 32 = 42.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	[System.Flags]
	public enum TriggerType
	{
		BeforeInsert = 1,
		AfterInsert = 2,
		BeforeUpdate = 4,
		AfterUpdate = 8,
		BeforeDelete = 16,
		AfterDelete = 32,
		BeforeInsertUpdate = BeforeInsert | BeforeUpdate,
		BeforeInsertDelete = BeforeInsert | BeforeDelete,
		BeforeUpdateDelete = BeforeUpdate | BeforeDelete,
		BeforeInsertUpdateDelete = BeforeInsert | BeforeUpdate | BeforeDelete,
		AfterInsertUpdate = AfterInsert | AfterUpdate,
		AfterInsertDelete = AfterInsert | AfterDelete,
		AfterUpdateDelete = AfterUpdate | AfterDelete,
		AfterInsertUpdateDelete = AfterInsert | AfterUpdate | AfterDelete
	}
}
