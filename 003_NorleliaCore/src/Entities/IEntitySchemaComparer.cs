/*
 * Checks whether an entity schema matches the structure in the database.
 */
using Norlelia.Core;
using Norlelia.Core.Entities;
namespace Norlelia.Core.Entities
{
	internal interface IEntitySchemaComparer
	{
		bool IsEqualToDbStructure(EntitySchema schema);
	}
}
