/*
 * Converts data source filters into a string for a process activity and an entity schema UId.
 */
namespace Norlelia.Core.Process
{
	using System;

	public interface IProcessDataSourceFiltersConverter
	{
		string ConvertToProcessDataSourceFilters(ProcessActivity processElement, Guid entitySchemaUId,
			string dataSourceFilters);
	}
}
