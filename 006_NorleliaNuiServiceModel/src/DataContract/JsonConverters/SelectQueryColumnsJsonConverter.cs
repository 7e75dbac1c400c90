/*
 * Reads SelectQueryColumns from JSON by taking the items object and deserializing each property
 * value as a SelectQueryColumn, stored under that property's name. Values that are not JSON
 * objects are skipped, and a missing items object gives an empty Items dictionary.
 */
namespace Norlelia.Nui.ServiceModel.DataContract.JsonConverters
{
	using System;
	using System.Collections.Generic;
	using Core.Configuration;
	using Newtonsoft.Json;
	using JsonObject = Newtonsoft.Json.Linq.JObject;

	public class SelectQueryColumnsJsonConverter : JsonConverter<SelectQueryColumns>
	{
		private bool ValidateJson(JsonReader reader) {
			return reader.TokenType == JsonToken.StartObject;
		}

		public override void WriteJson(JsonWriter writer, SelectQueryColumns value, JsonSerializer serializer) {
			throw new NotImplementedException();
		}

		public override SelectQueryColumns ReadJson(JsonReader reader, Type objectType, SelectQueryColumns existingValue,
			bool hasExistingValue, JsonSerializer serializer) {
			var selectQueryColumns = new SelectQueryColumns {
				Items = new Dictionary<string, SelectQueryColumn>()
			};
			var selectQuery = JsonObject.Load(reader);
			// nameof gives Items, lowered to the JSON key items; a value here that is not an
			// object makes the cast throw.
			var itemsObj = (JsonObject)selectQuery[nameof(SelectQueryColumns.Items).ToLowerInvariant()];
			if (itemsObj == null) {
				return selectQueryColumns;
			}
			foreach (var keyValuePair in itemsObj) {
				string queryColumnKey = keyValuePair.Key;
				JsonReader queryColumnReader = keyValuePair.Value.CreateReader();
				// The new reader starts before the first token, so Read moves it onto the value
				// for the StartObject check. Example: {"a":{…},"b":5} yields only key a.
				queryColumnReader.Read();
				if (ValidateJson(queryColumnReader)) {
					var queryColumn = serializer.Deserialize<SelectQueryColumn>(queryColumnReader);
					selectQueryColumns.Items.Add(queryColumnKey, queryColumn);
				}
			}
			return selectQueryColumns;
		}
	}
}
