/*
 * Lists the SQL join kinds: inner, left, right and full outer, and cross.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum JoinType
	{
		Inner,
		LeftOuter,
		RightOuter,
		FullOuter,
		Cross
	}
}
