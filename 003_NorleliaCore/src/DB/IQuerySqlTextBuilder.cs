/*
 * Declares how a Select and its hierarchical-select options are turned into SQL text.
 */
namespace Norlelia.Core.DB
{
	internal interface IQuerySqlTextBuilder
	{
		string GetQuerySqlText(Select select, HierarchicalSelectOptions hierarchicalSelectOptions);
	}
}
