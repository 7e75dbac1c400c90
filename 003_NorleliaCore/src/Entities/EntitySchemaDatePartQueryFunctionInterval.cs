/*
 * Lists the date-part intervals a query function can use, from day to hour and hour-minute.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaDatePartQueryFunctionInterval
	{
		Day,
		Week,
		Month,
		Year,
		Weekday,
		Hour,
		HourMinute
	}
}
