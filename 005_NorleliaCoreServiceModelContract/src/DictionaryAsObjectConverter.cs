/*
 * Write-only Json.NET converter that outputs any IDictionary as a plain JSON object. Each key's
 * ToString text becomes a property name, and each value is serialized separately and inserted raw;
 * reading throws NotSupportedException.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;

	/// <summary>
	/// Convert objects to types that JSON.NET can serialize. 
	/// It handle when the interface is an Dictionary.
	/// </summary>
	internal class DictionaryAsObjectConverter<TKey, TValue> : JsonConverter<IDictionary<TKey, TValue>>
	{
		#region Methods: Public

		///<inheritdoc/>
		public override void WriteJson(JsonWriter writer, IDictionary<TKey, TValue> value, JsonSerializer serializer)
		{
			// A null dictionary is written as JSON null, not as an empty object.
			if (value == null) {
				writer.WriteNull();
				return;
			}

			var jsonSerializerSetting = new JsonSerializerSettings {
				TypeNameHandling = TypeNameHandling.None
			};
			writer.WriteStartObject();
			foreach (var item in value) {
				// Keys become property names through ToString, so an int key 5 is written as "5"
				// and a Guid key in its hyphenated default format.
				writer.WritePropertyName(item.Key.ToString());
				// Values go through JsonConvert.SerializeObject with new settings rather than the
				// serializer passed in, so no $type metadata is added; a value type that has its
				// own JsonConverter attribute still uses it.
				var convertedObject = JsonConvert.SerializeObject(item.Value, jsonSerializerSetting);
				writer.WriteRawValue(convertedObject);
			}
			writer.WriteEndObject();
		}

		///<inheritdoc/>
		public override IDictionary<TKey, TValue> ReadJson(JsonReader reader, Type objectType,
			IDictionary<TKey, TValue> existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			// Deserialization is not implemented, so these dictionaries can only be written.
			throw new NotSupportedException();
		}

		#endregion

	}
}
