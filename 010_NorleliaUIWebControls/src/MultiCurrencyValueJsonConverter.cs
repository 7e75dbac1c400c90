namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;

	#endregion
	
	/// <summary>
	/// Класс, представляющий конвертер мультивалютного поля сущности бизнес-объекта в JSON-строку.
	/// </summary>
	public sealed class MultiCurrencyValueJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		/// <summary>
		/// Записывает JSON-строку мультивалютного поля сущности бизнес-объекта.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var multicurrencyvalue = (value as MultiCurrencyValue);
			if (multicurrencyvalue == null) {
				return;
			}
			writer.WriteStartObject();
			writer.WritePropertyName("currentCurrencyUId");
			writer.WriteRawValue(Json.Serialize(multicurrencyvalue.CurrentCurrencyUId, new GuidJsonConverter()));
			writer.WritePropertyName("rate");
			// Rate and both amounts are written as stored, so reading them back restores them
			// without recomputation.
			writer.WriteRawValue(Json.Serialize(multicurrencyvalue.Rate));
			writer.WritePropertyName("baseCurrencyValue");
			writer.WriteRawValue(Json.Serialize(multicurrencyvalue.BaseCurrencyValue));
			writer.WritePropertyName("currentCurrencyValue");
			writer.WriteRawValue(Json.Serialize(multicurrencyvalue.CurrentCurrencyValue));
			writer.WriteEndObject();
		}

		/// <summary>
		/// Считывает объект <see cref="MultiCurrencyValue"/> из JSON-строки.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Keys absent from the JSON keep these defaults: empty currency, rate 1, zero amounts.
			var currentCurrencyUId = Guid.Empty;
			var currencyValue = 0.0M;
			var baseCurrencyValue = 0.0M;
			var rateValue = 1.0M;
			// Reads up to the closing brace of this object, leaving following tokens to the caller.
			while (reader.Read() && reader.TokenType != JsonToken.EndObject) {
				if (reader.TokenType != JsonToken.PropertyName) {
					continue;
				}
				var val = reader.Value.ToString();
				// Moves to the value token; a null or nested value makes the next line fail.
				reader.Read();
				switch (val) {
					case "currentCurrencyUId":
						currentCurrencyUId = new Guid(reader.Value.ToString());
						break;
					case "currentCurrencyValue":
						// Parsing uses the current culture, so a decimal point may be misread
						// under a culture with a comma separator.
						currencyValue = Convert.ToDecimal(reader.Value.ToString());
						break;
					case "baseCurrencyValue":
						baseCurrencyValue = Convert.ToDecimal(reader.Value.ToString());
						break;
					case "rate":
						rateValue = Convert.ToDecimal(reader.Value.ToString());
						break;
				}
			}
			// Goes through the constructor so the values are taken as read instead of being
			// recalculated through the property setters.
			return new MultiCurrencyValue(currentCurrencyUId, rateValue, currencyValue, baseCurrencyValue);
		}

		/// <summary>
		/// Определяет, может ли конвертер конвертировать объект <see cref="MultiCurrencyValue"/>.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return typeof(MultiCurrencyValue).IsAssignableFrom(objectType);
		}

		#endregion
	}
}
