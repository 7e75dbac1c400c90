/*
 * Converts between dictionaries and JSON objects. Writing turns each key into an invariant-culture
 * string and writes each value by Type. Reading loads the whole token, rebuilds it through
 * ToValue, then copies it into the requested dictionary type if needed.
 */
namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	#endregion

	#region Class: DictionaryJsonConverter

	/// <summary>
	/// Writes a dictionary as a JSON object (one property a key) and reads a JSON object into a
	/// <see cref="Dictionary{TKey,TValue}"/> of string keys, nested objects into dictionaries and
	/// arrays into lists.
	/// </summary>
	public class DictionaryJsonConverter : NorleliaJsonConverter
	{
		#region Constructors: Public

		public DictionaryJsonConverter() : this(DictionaryJsonConverterType.Object) {
		}

		/// <param name="type">How the values are written.</param>
		public DictionaryJsonConverter(DictionaryJsonConverterType type) {
			Type = type;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// How the values are written.
		/// </summary>
		public DictionaryJsonConverterType Type { get; private set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Rebuilds a token recursively as plain objects; for example {"a":1,"b":[true,{"c":null}]}
		/// becomes a dictionary with a = 1 (a long, as Json.NET reads integers) and b = a list of
		/// true and a dictionary with c = null.
		/// </summary>
		private static object ToValue(JToken token) {
			switch (token.Type) {
				case JTokenType.Object:
					var dictionary = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties()) {
						dictionary[property.Name] = ToValue(property.Value);
					}
					return dictionary;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (JToken item in (JArray)token) {
						list.Add(ToValue(item));
					}
					return list;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IDictionary).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var dictionary = value as IDictionary;
			if (dictionary == null) {
				writer.WriteNull();
				return;
			}
			// A default serializer lets a direct call without one still write ordinary values.
			serializer = serializer ?? JsonSerializer.CreateDefault();
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in dictionary) {
				writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				if (entry.Value == null) {
					writer.WriteNull();
				} else if (Type == DictionaryJsonConverterType.String) {
					writer.WriteValue(Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
				} else if (entry.Value is IDictionary) {
					WriteJson(writer, entry.Value, serializer);
				} else {
					serializer.Serialize(writer, entry.Value);
				}
			}
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Null) {
				return null;
			}
			JToken token = JToken.Load(reader);
			// A top-level array or scalar is no dictionary, so the cast gives null and null is
			// returned.
			var result = ToValue(token) as Dictionary<string, object>;
			if (result == null || objectType.IsAssignableFrom(typeof(Dictionary<string, object>))) {
				return result;
			}
			// Other dictionary types are built through their parameterless constructor; only
			// top-level pairs are copied, and nested values stay dictionaries and lists.
			var target = (IDictionary)Activator.CreateInstance(objectType);
			foreach (KeyValuePair<string, object> pair in result) {
				target[pair.Key] = pair.Value;
			}
			return target;
		}

		#endregion
	}

	#endregion
}
