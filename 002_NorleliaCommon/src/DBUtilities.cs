namespace Norlelia.Common
{
	using System;
	using System.Data;
	using System.IO;

	#region Class: DBUtilities

	/// <summary>
	/// Methods that read typed column values from a data reader.
	/// </summary>
	public static class DBUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns the value of the column <paramref name="columnName"/> of the current row converted to
		/// <typeparamref name="T"/>; the default of <typeparamref name="T"/> for a database null.
		/// </summary>
		public static T GetColumnValue<T>(IDataReader dataReader, string columnName) {
			ValidateUtilities.CheckArgumentNull(dataReader, nameof(dataReader));
			object value = dataReader.GetValue(dataReader.GetOrdinal(columnName));
			if (value == null || value is DBNull) {
				return default(T);
			}
			if (value is T typedValue) {
				return typedValue;
			}
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type == typeof(Guid)) {
				return (T)(object)(value is byte[] bytes ? new Guid(bytes) : new Guid(value.ToString()));
			}
			if (type.IsEnum) {
				return (T)Enum.ToObject(type, value);
			}
			return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the binary value of the column <paramref name="columnName"/> as a stream; null for
		/// a database null.
		/// </summary>
		public static Stream GetStreamValue(IDataReader dataReader, string columnName) {
			byte[] bytes = GetColumnValue<byte[]>(dataReader, columnName);
			return bytes == null ? null : new MemoryStream(bytes);
		}

		#endregion

	}

	#endregion

}
