namespace Norlelia.Common.Json
{
	using System;
	using System.IO;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	#region Class: Json

	/// <summary>
	/// Serializes values to JSON text and back, and finds properties of JSON objects.
	/// </summary>
	public static class Json
	{

		#region Methods: Public

		/// <summary>
		/// Serializes <paramref name="value"/> to JSON text.
		/// </summary>
		public static string Serialize(object value) {
			return JsonConvert.SerializeObject(value);
		}

		/// <summary>
		/// Serializes <paramref name="value"/> to JSON text with the given <paramref name="converters"/>.
		/// </summary>
		public static string Serialize(object value, params JsonConverter[] converters) {
			return JsonConvert.SerializeObject(value, converters);
		}

		/// <summary>
		/// Serializes <paramref name="value"/> to JSON text with the given <paramref name="formatting"/>.
		/// </summary>
		public static string Serialize(object value, Formatting formatting) {
			return JsonConvert.SerializeObject(value, formatting);
		}

		/// <summary>
		/// Parses JSON text: an object gives <see cref="JObject"/>, an array <see cref="JArray"/>,
		/// a simple value the value itself (string, long, double, bool, <see cref="DateTime"/>, null).
		/// </summary>
		public static object Deserialize(this string value) {
			if (value == null) {
				return null;
			}
			using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None }) {
				JToken token = JToken.ReadFrom(reader);
				return token is JValue jValue ? jValue.Value : token;
			}
		}

		/// <summary>
		/// Parses JSON text with <paramref name="settings"/>; the result is as that of <see cref="Deserialize(string)"/>.
		/// </summary>
		public static object Deserialize(string value, JsonSerializerSettings settings) {
			object result = JsonConvert.DeserializeObject(value, settings);
			return result is JValue jValue ? jValue.Value : result;
		}

		/// <summary>
		/// Deserializes JSON text to a value of <paramref name="type"/>.
		/// </summary>
		public static object Deserialize(string value, Type type) {
			return JsonConvert.DeserializeObject(value, type);
		}

		/// <summary>
		/// Deserializes JSON text to a value of <paramref name="type"/> with the given <paramref name="converters"/>.
		/// </summary>
		public static object Deserialize(string value, Type type, params JsonConverter[] converters) {
			return JsonConvert.DeserializeObject(value, type, converters);
		}

		/// <summary>
		/// Deserializes JSON text to a value of <paramref name="type"/> with the given <paramref name="converters"/>.
		/// </summary>
		public static object Deserialize(string value, Type type, System.Collections.Generic.IEnumerable<JsonConverter> converters) {
			return JsonConvert.DeserializeObject(value, type, System.Linq.Enumerable.ToArray(converters));
		}

		/// <summary>
		/// Deserializes JSON text to a value of <typeparamref name="T"/>.
		/// </summary>
		public static T Deserialize<T>(string value) {
			return JsonConvert.DeserializeObject<T>(value);
		}

		/// <summary>
		/// Deserializes JSON text to a value of <paramref name="type"/>.
		/// </summary>
		public static object DeserializeObject(string value, Type type) {
			return JsonConvert.DeserializeObject(value, type);
		}

		/// <summary>
		/// Deserializes JSON text with <paramref name="settings"/>; type names in the text choose the
		/// types when the settings handle them.
		/// </summary>
		public static object DeserializeObject(string value, JsonSerializerSettings settings) {
			return JsonConvert.DeserializeObject(value, settings);
		}

		/// <summary>
		/// Deserializes JSON text to a value of <typeparamref name="T"/> with <paramref name="settings"/>.
		/// </summary>
		public static T DeserializeObject<T>(string value, JsonSerializerSettings settings) {
			return JsonConvert.DeserializeObject<T>(value, settings);
		}

		/// <summary>
		/// Returns the property <paramref name="name"/> of <paramref name="source"/>, the name compared
		/// without case; null when there is none or <paramref name="source"/> is null.
		/// </summary>
		public static JProperty FindPropertyByName(JObject source, string name) {
			return source?.Property(name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns the property <paramref name="name"/> of <paramref name="source"/>, the name compared
		/// without case.
		/// </summary>
		/// <exception cref="ItemNotFoundException">There is no such property.</exception>
		public static JProperty GetPropertyByName(JObject source, string name) {
			JProperty property = FindPropertyByName(source, name);
			if (property == null) {
				throw new ItemNotFoundException(name);
			}
			return property;
		}

		/// <summary>
		/// Writes the JSON text <paramref name="value"/> again with the given <paramref name="formatting"/>.
		/// </summary>
		public static string FormatJsonString(string value, Formatting formatting) {
			if (string.IsNullOrEmpty(value)) {
				return value;
			}
			using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None }) {
				return JToken.ReadFrom(reader).ToString(formatting);
			}
		}

		#endregion

	}

	#endregion

}
