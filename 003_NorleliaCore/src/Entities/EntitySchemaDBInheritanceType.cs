/*
 * Tells how an entity schema maps to tables: its own table or a one-to-one parent association.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Common.Json;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaDBInheritanceType
	{
		IndependentTable,
		OneToOneParentAssociation
	}
}
