/*
 * Supplies the current UTC and local times through delegates, so a caller can pass its own clock
 * functions. The parameterless constructor and the shared Instance read the system clock.
 */
using System;

namespace Norlelia.Common
{

	public class DateTimeProvider: IDateTimeProvider
	{
		private static readonly DateTimeProvider _instance = new DateTimeProvider();

		private readonly Func<DateTime> _getUtcNow = () => DateTime.UtcNow;

		private readonly Func<DateTime> _getNow = () => DateTime.Now;

		public DateTimeProvider() { }

		/// <summary>
		/// Only the UTC clock is replaced here; local time still comes from DateTime.Now.
		/// </summary>
		public DateTimeProvider(Func<DateTime> getUtcNow) : this(getUtcNow, () => DateTime.Now) { }

		public DateTimeProvider(Func<DateTime> getUtcNow, Func<DateTime> getNow) {
			ValidateUtilities.CheckArgumentNull(getUtcNow, nameof(getUtcNow));
			ValidateUtilities.CheckArgumentNull(getNow, nameof(getNow));
			_getUtcNow = getUtcNow;
			_getNow = getNow;
		}

		public static DateTimeProvider Instance {
			get {
				return _instance;
			}
		}

		public DateTime UtcNow {
			get {
				return _getUtcNow.Invoke();
			}
		}

		public DateTime Now {
			get {
				return _getNow.Invoke();
			}
		}

		public DateTime ToDateTime(TimeSpan time) {
			return time.ToDateTime();
		}

	}

}
