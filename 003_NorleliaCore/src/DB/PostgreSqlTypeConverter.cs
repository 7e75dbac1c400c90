namespace Norlelia.Core.DB
{
	using System;

	#region Class: PostgreSqlTypeConverter

	/// <summary>
	/// Преобразователь значений между приложением и PostgreSQL.
	/// </summary>
	public class PostgreSqlTypeConverter : DBTypeConverter
	{
		#region Methods: Public

		/// <summary>
		/// Преобразует значение приложения в значение параметра: null — в DBNull, перечисления — в
		/// целые числа; остальные значения Npgsql передает как есть (Guid как uuid, bool как boolean).
		/// </summary>
		public override object ValueToDBValue(object value) {
			if (value == null) {
				return DBNull.Value;
			}
			if (value is Enum) {
				return Convert.ToInt32(value);
			}
			return value;
		}

		/// <summary>
		/// Преобразует значение базы данных в Guid (uuid, строка или 16 байт); NULL дает Guid.Empty.
		/// </summary>
		public override Guid DBValueToGuid(object value) {
			if (value == null || value == DBNull.Value) {
				return Guid.Empty;
			}
			if (value is Guid) {
				return (Guid)value;
			}
			var bytes = value as byte[];
			return bytes != null ? new Guid(bytes) : new Guid(value.ToString());
		}

		#endregion
	}

	#endregion
}
