/*
 * Contract for reading schema resources, either through hierarchy-aware filters or for given
 * hierarchy ids plus one package, with each ResourceData passed to the callback.
 */
namespace Norlelia.Core.ResourceProviders
{
	using System;
	using System.Collections.Generic;

	internal interface IHierarchySchemaResourceReader
	{
		void ReadHierarchycalResources(ResourceFilters resourceFilters, Action<ResourceData> resourceDataAction);

		void ReadPlainResources(IEnumerable<Guid> schemaHierarchyIds, Guid includeResourcesFromPackageId,
				Action<ResourceData> resourceDataAction);
	}
}
