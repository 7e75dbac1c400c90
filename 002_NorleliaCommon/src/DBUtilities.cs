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
		public static T GetColumnValue<T>(this IDataReader dataReader, string columnName) {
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
		/// Returns the value of the column <paramref name="columnName"/> of the current row; null for a database null.
		/// </summary>
		public static object GetColumnValue(this IDataReader dataReader, string columnName) {
			return GetColumnValue<object>(dataReader, columnName);
		}

		/// <summary>
		/// Returns the binary value of the column <paramref name="columnName"/> as a stream; null for
		/// a database null.
		/// </summary>
		public static Stream GetStreamValue(this IDataReader dataReader, string columnName) {
			byte[] bytes = GetColumnValue<byte[]>(dataReader, columnName);
			return bytes == null ? null : new MemoryStream(bytes);
		}

		/// <summary>
		/// Reads the remaining rows of the reader into a new table named <paramref name="tableName"/>.
		/// </summary>
		public static DataTable ReadToDataTable(this IDataReader dataReader, string tableName) {
			ValidateUtilities.CheckArgumentNull(dataReader, nameof(dataReader));
			var dataTable = new DataTable(tableName);
			dataTable.Load(dataReader);
			return dataTable;
		}

		/// <summary>
		/// Returns true when <paramref name="value"/> is null or <see cref="DBNull"/>.
		/// </summary>
		public static bool GetIsNullOrDBNullValue(this object value) {
			return value == null || value is DBNull;
		}

		/// <summary>
		/// Reads the remaining rows of the reader and returns the values of the column
		/// <paramref name="columnName"/>, in row order.
		/// </summary>
		public static System.Collections.Generic.List<T> GetAllColumnValues<T>(this IDataReader dataReader,
				string columnName) {
			ValidateUtilities.CheckArgumentNull(dataReader, nameof(dataReader));
			var values = new System.Collections.Generic.List<T>();
			while (dataReader.Read()) {
				values.Add(GetColumnValue<T>(dataReader, columnName));
			}
			return values;
		}

		#endregion

	}

	#endregion

}
