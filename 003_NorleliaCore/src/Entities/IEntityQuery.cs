/*
 * Defines a queryable, enumerable entity query that can produce an empty or a fully built
 * EntitySchemaQuery.
 */
using System.Collections;
using System.Linq;
namespace Norlelia.Core.Entities
{
	public interface IEntityQuery : IQueryable, IEnumerable
	{
		EntitySchemaQuery CreateEmptyEntitySchemaQuery();
		EntitySchemaQuery BuildEntitySchemaQuery();
	}
}
