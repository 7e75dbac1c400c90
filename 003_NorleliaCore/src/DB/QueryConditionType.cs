/*
 * Enumerates query condition kinds: blank and block, comparisons, between, pattern matches, In and
 * Exist.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum QueryConditionType
	{
		Blank,
		Block,
		IsNull,
		Equal,
		NotEqual,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual,
		Between,
		Like,
		StartWith,
		Contain,
		EndWith,
		In,
		Exist
	}
}
