/*
 * Converts DateTime and nullable DateTime values to and from JSON strings in one fixed invariant
 * format. Writing uses DateTimeFormat; reading accepts a token already read as a date, a null or
 * empty value, or any text the invariant culture parses.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Globalization;
	using Newtonsoft.Json;

	#endregion

	#region Class: DateTimeJsonConverter

	/// <summary>
	/// Writes a <see cref="DateTime"/> as an invariant string (yyyy-MM-ddTHH:mm:ss.fff) and reads a
	/// date from any string the invariant culture parses.
	/// </summary>
	public class DateTimeJsonConverter : NorleliaJsonConverter
	{
		#region Constants: Public

		/// <summary>
		/// Format the dates are written in.
		/// </summary>
		public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fff";

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null) {
				writer.WriteNull();
				return;
			}
			// The format has no zone offset, so the value's Kind is not written.
			writer.WriteValue(((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Null) {
				// Nullable targets get null; plain DateTime targets get MinValue.
				return objectType == typeof(DateTime?) ? null : DateTime.MinValue;
			}
			// A token the reader has already read as a date is returned unchanged.
			if (reader.Value is DateTime) {
				return reader.Value;
			}
			string text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
			if (string.IsNullOrEmpty(text)) {
				return objectType == typeof(DateTime?) ? null : DateTime.MinValue;
			}
			// RoundtripKind makes a trailing Z or offset set the Kind, while text without one, as
			// WriteJson produces, gives Unspecified. Text that does not parse throws
			// FormatException.
			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		#endregion
	}

	#endregion
}
