namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Globalization;
	using Newtonsoft.Json;

	#endregion

	#region Class: CtorDateTimeJsonConverter

	/// <summary>
	/// Writes a <see cref="DateTime"/> as a client date constructor call,
	/// new Date(year, month, day, hours, minutes, seconds, milliseconds), with the month counted from 0.
	/// </summary>
	public class CtorDateTimeJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		/// <summary>
		/// Returns the client constructor call for the date.
		/// </summary>
		public static string WriteJson(DateTime value) {
			return string.Format(CultureInfo.InvariantCulture, "new Date({0},{1},{2},{3},{4},{5},{6})",
				value.Year, value.Month - 1, value.Day, value.Hour, value.Minute, value.Second, value.Millisecond);
		}

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteRawValue(WriteJson(Convert.ToDateTime(value, CultureInfo.InvariantCulture)));
		}

		#endregion
	}

	#endregion
}
