/*
 * Writes a Currency as a JSON object with uid, shortName, caption, code, symbol and
 * symbolPosition, the last as the lower-cased enum name, so "Left" becomes "left"; no rate is
 * written.
 */
namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;

	#endregion

	public sealed class CurrencyJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var currency = (value as Currency);
			// A null value or one that is not a Currency writes nothing at all.
			if (currency == null) {
				return;
			}
			writer.WriteStartObject();
			writer.WritePropertyName("uid");
			// Json.Serialize already returns JSON text, so it is written raw to avoid quoting it a
			// second time.
			writer.WriteRawValue(Json.Serialize(currency.UId, new GuidJsonConverter()));
			writer.WritePropertyName("shortName");
			writer.WriteRawValue(Json.Serialize(currency.ShortName));
			writer.WritePropertyName("caption");
			writer.WriteRawValue(Json.Serialize(currency.Caption));
			writer.WritePropertyName("code");
			writer.WriteRawValue(Json.Serialize(currency.Code));
			writer.WritePropertyName("symbol");
			writer.WriteRawValue(Json.Serialize(currency.Symbol));
			writer.WritePropertyName("symbolPosition");
			writer.WriteRawValue(Json.Serialize(currency.SymbolPosition.ToString().ToLowerInvariant()));
			writer.WriteEndObject();
		}

		public override bool CanConvert(Type objectType)
		{
			// Types derived from Currency are accepted too.
			return typeof(Currency).IsAssignableFrom(objectType);
		}

		#endregion
	}
}
