namespace Norlelia.Core
{
	using System;
	using Norlelia.Core.DB;

	/// <summary>
	/// Provides timezone functionality.
	/// </summary>
	public static class TimeZoneUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Gets current user timezone.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <returns>User timezone.</returns>
		public static TimeZoneInfo GetUserTimeZone(UserConnection userConnection) {
			// A time zone set on the user wins. Otherwise the connection's default time zone id is
			// looked up among the system zones, which throws if that id is unknown on this
			// machine.
			TimeZoneInfo timeZoneInfo = userConnection.CurrentUser.TimeZone;
			if (timeZoneInfo != null) {
				return timeZoneInfo;
			}
			string timeZoneId = userConnection.GetDefaultTimeZone(timeZoneInfo);
			return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Converts local DateTime value to utc DateTime value.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="dateTimeLocal">Local DateTime value.</param>
		/// <returns>Utc DateTime value.</returns>
		public static DateTime ConvertToUtc(UserConnection userConnection, DateTime dateTimeLocal) {
			// MinValue is treated as "no date" and passed through unchanged, which also avoids
			// converting it into an out-of-range value.
			if (dateTimeLocal == DateTime.MinValue) {
				return DateTime.MinValue;
			}
			TimeZoneInfo timeZone = GetUserTimeZone(userConnection);
			// The Kind is forced to Unspecified so the value is read as wall-clock time in the
			// user's zone. ConvertTimeToUtc throws if a Local or Utc kind does not match the given
			// zone.
			return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dateTimeLocal, DateTimeKind.Unspecified),
				timeZone);
		}

		/// <summary>
		/// Converts utc DateTime value to local DateTime value.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="dateTimeLocal">Utc DateTime value.</param>
		/// <returns>Local DateTime value.</returns>
		public static DateTime ConvertFromUtc(UserConnection userConnection, DateTime dateTimeLocal) {
			if (dateTimeLocal == DateTime.MinValue) {
				return DateTime.MinValue;
			}
			TimeZoneInfo timeZone = GetUserTimeZone(userConnection);
			// The input is treated as UTC whatever its Kind, because ConvertTimeFromUtc rejects a
			// Local kind.
			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dateTimeLocal, DateTimeKind.Unspecified),
				timeZone);
		}

		#endregion
	}
}
