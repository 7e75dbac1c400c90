/*
 * Contract for invalidating schema resources, either for a set of schema names or for one schema
 * object.
 */
namespace Norlelia.Core.SchemaResource
{
	using System.Collections.Generic;

	internal interface ISchemaResourceInvalidator
	{
		void Invalidate(IEnumerable<string> schemaNames);

		void InvalidateSchemaResources(Schema schema);
	}
}
