/*
 * Converts filters between data contract form and entity schema query filter items.
 * GetIsDataContractFilter lets a caller test a filter string first, and one conversion overload
 * also takes the process that owns the activity.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Core.Entities;

	public interface IProcessDataContractFilterConverter
	{
		bool GetIsDataContractFilter(string dataSourceFilters);

		IEntitySchemaQueryFilterItem ConvertToEntitySchemaQueryFilterItem(EntitySchemaQuery esq,
			string serializedFilters);

		IEntitySchemaQueryFilterItem ConvertToEntitySchemaQueryFilterItem(EntitySchemaQuery esq,
			Process processActivityOwner, string serializedFilters);

		string ConvertToProcessDataContractFilters(Process processActivityOwner, string dataSourceFilters);
	}
}
