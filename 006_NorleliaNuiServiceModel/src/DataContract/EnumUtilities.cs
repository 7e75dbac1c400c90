/*
 * Adds a DatePart extension that converts it to the stricter query-function interval enum.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.Entities;

	/// <summary>
	/// Provides set of enumeration utilities.
	/// </summary>
	public static class EnumUtilities
	{
		/// <summary>
		/// Maps each of the seven handled DatePart members to the interval member with the same
		/// name. For example, DatePart.Week returns EntitySchemaDatePartQueryFunctionInterval.Week.
		/// </summary>
		public static EntitySchemaDatePartQueryFunctionInterval ToStrict(this DatePart source)
		{
			switch (source)
			{
				case DatePart.Day:
					return EntitySchemaDatePartQueryFunctionInterval.Day;
				case DatePart.Hour:
					return EntitySchemaDatePartQueryFunctionInterval.Hour;
				case DatePart.HourMinute:
					return EntitySchemaDatePartQueryFunctionInterval.HourMinute;
				case DatePart.Month:
					return EntitySchemaDatePartQueryFunctionInterval.Month;
				case DatePart.Week:
					return EntitySchemaDatePartQueryFunctionInterval.Week;
				case DatePart.Weekday:
					return EntitySchemaDatePartQueryFunctionInterval.Weekday;
				case DatePart.Year:
					return EntitySchemaDatePartQueryFunctionInterval.Year;
				default:
					// Any other value throws, passing a localized message, the value's text and
					// the parameter name.
					throw new Common.UnsupportedTypeException((string)new Common.LocalizableString("Norlelia.Common",
						"Common.Exception.UnsupportedEnumValue"), source.ToString(), nameof(source));
			}
		}
	}
}
