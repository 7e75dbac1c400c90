using System;
using System.Globalization;

namespace Norlelia.Core.DB {

	#region Class: DBTypeConverter

	/// <summary>
	/// Converts specific DB types to CLR types or back.
	/// </summary>
	public abstract class DBTypeConverter
	{

		#region Fields: Private

		/// <summary>
		/// Stays null until Initialize is called; nothing in this class checks it before
		/// UserConnection is read.
		/// </summary>
		private UserConnection _userConnection;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// User connection of current session.
		/// </summary>
		protected UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Converts <see cref="value"/> to DB equivalent of primitive types.
		/// </summary>
		/// <param name="value">Value to be converted.</param>
		/// <returns>Returns DB equivalent of primitive types.</returns>
		public abstract object ValueToDBValue(object value);

		/// <summary>
		/// Converts DB <see cref="value"/> to guid.
		/// </summary>
		/// <param name="value">DB value.</param>
		/// <returns>Returns converted value.</returns>
		public abstract Guid DBValueToGuid(object value);

		/// <summary>
		/// Converts DB <see cref="value"/> to integer.
		/// </summary>
		/// <param name="value">DB value.</param>
		/// <returns>Returns converted value.</returns>
		public int DBValueToInt(object value) {
			// Invariant culture keeps string parsing independent of the session culture, so
			// "1,000" is not read as one thousand. Null gives 0 under Convert, and DBNull throws
			// InvalidCastException.
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts DB <see cref="value"/> to boolean.
		/// </summary>
		/// <param name="value">DB value.</param>
		/// <returns>Returns converted value.</returns>
		public virtual bool DBValueToBool(object value) {
			// Virtual so a provider can map its own boolean storage. The default accepts "True" or
			// "false" strings and any nonzero number as true, so 2 gives true.
			return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts DB <see cref="value"/> to decimal.
		/// </summary>
		/// <param name="value">DB value.</param>
		/// <returns>Returns converted value.</returns>
		public Decimal DBValueToDecimal(object value) {
			// Invariant culture means "1.5" parses as 1.5 whatever the session culture is. Null
			// gives 0.
			return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Initializes <see cref="DBTypeConverter"/> instance.
		/// </summary>
		/// <param name="userConnection">User connection of current session.</param>
		public void Initialize(UserConnection userConnection) {
			// Can be called again; each call replaces the previous connection.
			_userConnection = userConnection;
		}

		#endregion

	}

	#endregion

}
