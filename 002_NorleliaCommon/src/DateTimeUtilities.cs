using System;
using System.Globalization;

namespace Norlelia.Common
{
	#region Class: DateTimeUtilities

	/// <summary>
	/// Methods that extended function date and time is a static class of support.
	/// </summary>
	public static class DateTimeUtilities
	{

		#region Properties: Public

		/// <summary>
		/// Earliest date used as the minimum for JavaScript-side values. Its kind is Unspecified.
		/// </summary>
		public static DateTime JavascriptMinDateTime {
			get {
				return new DateTime(1901, 2, 1);
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Steps back one day at a time until the current culture's first day of the week; at most
		/// six steps.
		/// </summary>
		private static DateTime GetStartWeekDate(DateTime value) {
			DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			while(value.DayOfWeek != firstDayOfWeek) {
				value = value.AddDays(-1);
			}
			return value;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Throws if timeZone is null before converting.
		/// </summary>
		internal static DateTime ConvertToUtc(this DateTime source, TimeZoneInfo timeZone)
		{
			ValidateUtilities.CheckArgumentNull(timeZone, "timeZone");
			return TimeZoneInfo.ConvertTimeToUtc(source, timeZone);
		}

		internal static DateTime ToDateTime(this TimeSpan time) {
			return DateTime.Today + time;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// useSpecifiedKind keeps only the Utc kind; Local and Unspecified inputs come back
		/// Unspecified.
		/// </summary>
		public static DateTime DateTimeToDate(this DateTime value, int dayOffset = 0, bool useSpecifiedKind = false) {
			// NOTE: DateTime.Date strips kind, so create new instance directly
			var result = new DateTime(value.Year, value.Month, value.Day);
			if (useSpecifiedKind && value.Kind == DateTimeKind.Utc) {
				result = DateTime.SpecifyKind(result, value.Kind);
			}
			if (dayOffset != 0) {
				return result.AddDays(dayOffset);
			} else {
				return result;
			}
		}

		/// <summary>
		/// Start of the week follows CultureInfo.CurrentCulture, so the result depends on the
		/// thread culture. The time of day is kept, not reset to midnight.
		/// </summary>
		public static DateTime StartOfWeek(DateTime value, int weekOffset = 0) {
			CultureInfo culture = CultureInfo.CurrentCulture;
			DateTime datetime = GetStartWeekDate(value);
			if (weekOffset != 0) {
				return culture.Calendar.AddWeeks(datetime, weekOffset);
			}
			else {
				return datetime;
			}
		}

		public static DateTime StartOfMonth(DateTime value, int monthOffset = 0) {
			var result = new DateTime(value.Year, value.Month, 1);
			if (monthOffset != 0) {
				return result.AddMonths(monthOffset);
			} else {
				return result;
			}
		}

		public static DateTime StartOfQuarter(DateTime value, int quarterOffset = 0) {
			// Integer division maps a month to its quarter's first month, e.g. month 8 gives
			// (7/3)*3+1 = 7.
			var result = new DateTime(value.Year, ((value.Month - 1) / 3 * 3) + 1, 1);
			if (quarterOffset != 0) {
				return result.AddMonths(quarterOffset * 3);
			} else {
				return result;
			}
		}

		public static DateTime StartOfHalfYear(DateTime value, int halfYearOffset = 0) {
			// Month 8 gives (7/6)*6+1 = 7; months 1 to 6 give 1.
			var result = new DateTime(value.Year, ((value.Month - 1) / 6 * 6) + 1, 1);
			if (halfYearOffset != 0) {
				return result.AddMonths(halfYearOffset * 6);
			} else {
				return result;
			}
		}

		public static DateTime StartOfYear(DateTime value, int yearOffset = 0) {
			// The offset is added to the year directly, so a year outside 1..9999 throws.
			return new DateTime(value.Year + yearOffset, 1, 1);
		}

		public static DateTime StartOfHour(DateTime value, int hourOffset = 0) {
			var result = new DateTime(value.Year, value.Month, value.Day, value.Hour, 0, 0);
			if (hourOffset != 0) {
				return result.AddHours(hourOffset);
			} else {
				return result;
			}
		}

		public static bool IsDate(DateTime value) {
			return value.Hour == 0 && value.Minute == 0 && value.Second == 0 && value.Millisecond == 0;
		}

		/// <summary>
		/// Seconds are dropped after the offset is applied; crossing midnight wraps through the
		/// date's rollover.
		/// </summary>
		public static TimeSpan DateTimeToShortTime(DateTime value, int minuteOffset = 0) {
			if (minuteOffset != 0) {
				value = value.AddMinutes(minuteOffset);
			}
			return new TimeSpan(value.Hour, value.Minute, 0);
		}

		public static TimeSpan GetTimeTillMinutes(TimeSpan value, int minuteOffset = 0) {
			var result = new TimeSpan(value.Hours, value.Minutes, 0);
			if (minuteOffset != 0) {
				var minuteOffsetTime = TimeSpan.FromMinutes(minuteOffset);
				result = result.Add(minuteOffsetTime);
				// Re-truncation keeps only hours and minutes, dropping whole days. A negative
				// result, such as 00:10 minus 30 minutes giving -00:20, gets one day added and
				// becomes 23:40.
				result = new TimeSpan(result.Hours, result.Minutes, 0); // NOTE: round
				if (result.Ticks < 0) {
					// NOTE: +1 day if result is negative
					var addDay = TimeSpan.FromDays(1);
					result = result.Add(addDay);
				}
			}
			return result;
		}

		/// <summary>
		/// To obtain a time to the point of time and the transference of seconds.
		/// </summary>
		/// <param name="dateTime">Source DateTime.</param>
		/// <returns>Date and time up to the multilation of minutes.</returns>
		public static DateTime GetDateTimeTillMinutes(DateTime dateTime) {
			// Truncates, does not round: 12:34:59.9 becomes 12:34:00. Kind is kept.
			return dateTime.AddTicks(-(dateTime.Ticks % TimeSpan.TicksPerMinute));
		}

		/// <summary>
		/// To obtain a date and time to the nearest second and move transferring millisecond.
		/// </summary>
		/// <param name="dateTime">Source DateTime.</param>
		/// <returns>Date and time up to the multilation of seconds.</returns>
		public static DateTime GetDateTimeTillSeconds(this DateTime dateTime) {
			return dateTime.AddTicks( -( dateTime.Ticks % TimeSpan.TicksPerSecond ) );
		}

		/// <summary>
		/// To obtain a date and time to the nearest millisecond.
		/// </summary>
		/// <param name="dateTime">Source DateTime.</param>
		/// <returns>Date and time up to the multilation of milliseconds.</returns>
		public static DateTime GetDateTimeTillMillisecond(DateTime dateTime) {
			return dateTime.AddTicks(-(dateTime.Ticks % TimeSpan.TicksPerMillisecond));
		}

		/// <summary>
		/// To obtain a date and time to the nearest millisecond and round it.
		/// </summary>
		/// <param name="dateTime">Source DateTime.</param>
		/// <returns>Date and time up to the multilation of milliseconds.</returns>
		public static DateTime GetDateTimeTillMillisecondRounded(DateTime dateTime) {
			long remainder = dateTime.Ticks % TimeSpan.TicksPerMillisecond;
			// Half a millisecond or more rounds up: a remainder of 5000 ticks out of 10000 adds
			// 5000.
			if ((remainder * 2) >= TimeSpan.TicksPerMillisecond) {
				return dateTime.AddTicks(TimeSpan.TicksPerMillisecond - remainder);
			} else {
				return dateTime.AddTicks(-remainder);
			}
		}

		/// <summary>
		/// Handles date and time on the day of the month.
		/// </summary>
		/// <param name="datetime">Date and time.</param>
		/// <returns>The day of the month expressed as an integral number.</returns>
		public static int Day(DateTime datetime) {
			return datetime.Day;
		}

		/// <summary>
		/// Opening date and time to the calendar month.
		/// </summary>
		/// <param name="datetime">Date and time.</param>
		/// <returns>Calendar month, expressed as an integral number.</returns>
		public static int Month(DateTime datetime) {
			return datetime.Month;
		}

		/// <summary>
		/// Obtaining a time from the date and time.
		/// </summary>
		/// <param name="datetime">Date and time.</param>
		/// <returns>Time of day.</returns>
		public static TimeSpan Time(DateTime datetime) {
			return datetime.TimeOfDay;
		}

		/// <summary>
		/// Obtaining a time from a string to a time formtn "h: mm".
		/// </summary>
		/// <param name="timeString">A string containing date and time in the form of a time string to "h: mm".</param>
		/// <returns>Time datetime expressed as an integer in hours and minutes.</returns>
		/// <exception cref="FormatException">When converting a string to a time format has occurred.</exception>
		public static TimeSpan Time(string timeString) {
			var result = false;
			var hours = 0;
			var minutes = 0;
			// Accepts only "h:mm" or "hh:mm"; any other length leaves result false and throws
			// FormatException. A null string throws NullReferenceException.
			if (timeString.Length == 4) {
				if (timeString[1] == ':') {
					result = Int32.TryParse(timeString.Substring(0, 1), out hours);
					result = result && Int32.TryParse(timeString.Substring(2), out minutes);
				}
			} else if (timeString.Length == 5) {
				if (timeString[2] == ':') {
					result = Int32.TryParse(timeString.Substring(0, 2), out hours);
					result = result && Int32.TryParse(timeString.Substring(3), out minutes);
				}
			}
			if (!result || hours < 0 || hours > 23 || minutes < 0 || minutes > 59) {
				throw new FormatException();
			}
			return new DateTime(1, 1, 1, hours, minutes, 0).TimeOfDay;
		}

		/// <summary>
		/// To determine the day of the week from the date and time.
		/// </summary>
		/// <param name="datetime">Date and time.</param>
		/// <returns>Day of the week, expressed as an integral number.</returns>
		public static int DayOfWeek(DateTime datetime) {
			// Sunday, which is 0 in DayOfWeek, is mapped to 7 so the week runs Monday=1 to
			// Sunday=7.
			if (datetime.DayOfWeek != 0) {
				return (int)datetime.DayOfWeek;
			} else {
				return 7;
			}
		}

		/// <summary>
		/// Checking, it refers to the date of the period.
		/// </summary>
		/// <param name="datetime1">A date and time that must be check-in range.</param>
		/// <param name="datetime2">Date and time, create a range.</param>
		/// <param name="daysBefore">Numbers of days before date of range.</param>
		/// <param name="daysAfter">Numbers of days after date and time of range.</param>
		public static bool DayInRange(DateTime datetime1, DateTime datetime2, int daysBefore, int daysAfter) {
			// The year of datetime1 is ignored for the range test. The date is moved into the
			// range start's year, or the next year if earlier, for yearly recurrence. It also must
			// not be later than the range end.
			var datetime1IntervalStarts = datetime2.AddDays(-daysBefore); // NOTE: начало диапазона - days
			var datetime1IntervalEnds = datetime2.AddDays(daysAfter); // NOTE: конец диапазона + days
			var datetime1AbsoluteFromDate = datetime1.AddYears(datetime1IntervalStarts.Year - datetime1.Year); // NOTE: дата относительно года datetime1IntervalStarts
			if (datetime1AbsoluteFromDate < datetime1IntervalStarts) { // NOTE: если наша дата относительно года datetime1IntervalStarts за пределами диапазона, то она
				datetime1AbsoluteFromDate = datetime1AbsoluteFromDate.AddYears(1); // NOTE: дата следующего года
			}
			return (datetime1 <= datetime1IntervalEnds) // NOTE: Если признак изменения событиия идет раньше конца диапазона и
				&& (datetime1AbsoluteFromDate >= datetime1IntervalStarts) // и дата напоминания EveryYear в следуюищем году больше начала диапазона и
				&& (datetime1AbsoluteFromDate <= datetime1IntervalEnds);  // и дата напоминания EveryYear в следуюищем году меньше конеца диапазона
		}

		/// <summary>
		/// Milliseconds are counted from 1970-01-01 shifted by the offset, followed by the offset
		/// as "+hhmm". For example, an offset of -5:30 gives "-0530", with one sign for the whole
		/// offset.
		/// </summary>
		public static string ToJsonFormat(this DateTime source, TimeSpan utcOffset)
		{
			DateTime oneTimeOffsetDate = (new DateTime(1970, 1, 1)) + utcOffset;
			TimeSpan sinceMidnightUtc = source - oneTimeOffsetDate;
			string timespanToJson = sinceMidnightUtc.TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
			return "Date(" + timespanToJson + (utcOffset < TimeSpan.Zero ? "-" : "+") +
				Math.Abs(utcOffset.Hours).ToString("00") + Math.Abs(utcOffset.Minutes).ToString("00") + ")";
		}

		public static int GetQuarter(this DateTime source)
		{
			return (source.Month - 1) / 3 + 1;
		}

		#endregion

	}

	#endregion

}
