/*
 * Contract that resolves a schema, given by unique id or by name, into the ids of its hierarchy.
 */
namespace Norlelia.Core.ResourceProviders
{
	using System;
	using System.Collections.Generic;

	internal interface ISchemaHierarchyReader
	{
		IEnumerable<Guid> ReadSchemaHierarchy(Guid schemaUId);

		IEnumerable<Guid> ReadSchemaHierarchy(string schemaName);
	}
}
