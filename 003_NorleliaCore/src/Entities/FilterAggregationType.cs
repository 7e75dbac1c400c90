/*
 * Lists the aggregations a filter can apply: none, min, max, sum, average, or count.
 */
using Norlelia.Common;
namespace Norlelia.Core.Entities
{
	public enum FilterAggregationType
	{
		None,
		Min,
		Max,
		Sum,
		Avg,
		Count
	}
}
