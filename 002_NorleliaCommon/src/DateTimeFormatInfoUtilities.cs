/*
 * Derives shorter date patterns from a culture's short date pattern. The day-month form drops the
 * year letters and the year-month form drops the day letters. After the cut, any year part left is
 * normalized to four 'y' characters.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Norlelia.Common
{

	#region Class: DateTimeFormatInfoUtilities

	public static class DateTimeFormatInfoUtilities
	{

		#region Fields: Private Constants

		private const string _defYearPart = "yyyy";

		private const string _everythingExeptYearPartSearchRegex = "[^yY]";

		/// <summary>
		/// Works in three steps: it removes the part's letters ignoring case, collapses a doubled
		/// separator, and fixes the year before trimming any separators from the ends. For example,
		/// "M/d/yy" with "d" becomes "M//yy", then "M/yy", then "M/yyyy".
		/// </summary>
		private static string CutShortDatePattern(DateTimeFormatInfo dateTimeFormatInfo, string deletingPart)
		{
			string dateSeparator = dateTimeFormatInfo.DateSeparator;
			// Cuts off the characters of the specified part of the date.
			return StringUtilities.Replace(dateTimeFormatInfo.ShortDatePattern, deletingPart, string.Empty,
				StringComparison.OrdinalIgnoreCase)
				.Replace(dateSeparator + dateSeparator, dateSeparator) // NOTE: delete possible double delimiters
				.FixYearPart()
				.Trim(dateSeparator.ToCharArray());
		}

		#endregion

		#region Methods: Public

		public static string GetShortDayMonthPattern(this DateTimeFormatInfo source)
		{
			return CutShortDatePattern(source, "y");

		}

		public static string GetShortYearMonthPattern(this DateTimeFormatInfo source)
		{
			return CutShortDatePattern(source, "d");
		}

		public static string FixYearPart(this string source)
		{
			// Collects every y or Y character, so "M/yy" yields "yy", and replaces that run with
			// "yyyy". If no year letters exist, the source is returned unchanged.
			string yearPart = Regex.Replace(source, _everythingExeptYearPartSearchRegex, string.Empty).Trim();
			if (!yearPart.IsNotNullOrEmpty()) {
				return source;
			}
			return source.Replace(yearPart, _defYearPart);
		}

		#endregion

	}

	#endregion

}
