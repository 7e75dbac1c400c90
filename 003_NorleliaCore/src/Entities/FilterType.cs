/*
 * Lists the kinds of filter: unknown, simple, filter set, negation, or function.
 */
using Norlelia.Common;
namespace Norlelia.Core.Entities
{
	public enum FilterType
	{
		Unknown,
		SimpleFilter,
		FilterSet,
		NotFilter,
		Function
	}
}
