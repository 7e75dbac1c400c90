/*
 * Declares how typed primary column values are read, either from a schema name with serialized
 * filters and sorting, or from a DataContractQuery, and how they are written back.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	
	public interface IDataContractQueryExecutor
	{
			
		IList<T> ReadPrimaryColumnValues<T>(string schemaName, string serializedFilters, IList<SortingColumn> sortingColumns);
		
		IList<T> ReadPrimaryColumnValues<T>(DataContractQuery dataContractQuery);
		
		WritePrimaryColumnValuesResult WritePrimaryColumnValues(WritePrimaryColumnValuesArguments arguments);
	}
}
