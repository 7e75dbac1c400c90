/*
 * Gives three levels for applying rights to query joins: always, only for additional columns, or
 * disabled.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum QueryJoinRightLevel
	{
		EnabledAlways,
		EnabledForAdditionalColumns,
		Disabled
	}
}
