namespace Norlelia.Core.Process
{
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Norlelia.Common;

	/// <summary>
	/// Allows to serialize instances of <see cref="LocalizableParameterValues"/>,
	/// preserving values that are localized. Requires Json.NET library.
	/// </summary>
	/// <example><code>
	/// var serializersetting = new JsonSerializerSettings
	/// {
	/// 	Converters = new JsonConverter[]
	/// 	{
	/// 		new LocalizableParameterValuesJsonConverter()
	/// 	}
	/// };
	/// </code></example>
	public sealed class LocalizableParameterValuesJsonConverter : JsonConverter
	{
		/// <summary>
		/// Read a value of the specified type, used at <see cref="ReadJson"/>.
		/// </summary>
		/// <typeparam name="T">The type of the resulting value.</typeparam>
		/// <param name="reader">JSON reader.</param>
		/// <param name="itemName">Name of the item being read.</param>
		/// <returns>A read value, or default value if no value has been found.</returns>
		private T ReadTypedValue<T>(JsonReader reader, string itemName)
		{
			// We are forcing to use default(T) when no value is present.
			var result = default(T);
			// Returns default(T) and does not move the reader when the expected property is
			// missing. It also returns default(T), leaving the reader on the value, when the value
			// has a different token type; for example, "isLczValue": "yes" reads as false.
			if (reader.TokenType == JsonToken.PropertyName &&
				reader.Value.ToString() == itemName)
			{
				reader.Read();
				if (reader.TokenType == _jsonTokenTypes[typeof(T)])
				{
					result = (T)reader.Value;
					reader.Read();
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the attribute key and its value, used at <see cref="ReadJson"/>.
		/// </summary>
		/// <param name="key">The key of the item being read, read in <see cref="ReadJson"/>.</param>
		/// <param name="reader">JSON reader.</param>
		/// <returns>Attribute key and its value.</returns>
		private KeyValuePair<string, LocalizableParameterValue> GetItem(string key, JsonReader reader)
		{
			// Moves from StartObject onto the first inner property. Keys are rejected only after
			// this step, so an empty key throws with the reader inside the item.
			reader.Read();
			if (key.IsNullOrEmpty())
			{
				throw new InvalidDataException();
			}

			// Read before "value" because WriteJson writes "isLczValue" first, and ReadTypedValue
			// expects properties in that order.
			var isLcz = ReadTypedValue<bool>(reader, "isLczValue");
			var value = new LocalizableParameterValue(ReadTypedValue<string>(reader, "value"), isLcz);
			return new KeyValuePair<string, LocalizableParameterValue>(key, value);
		}

		private static bool GetIsContextIgnoresLcz(StreamingContext streamingContext)
		{
			// The option applies only when the context state is Other and its Context object is
			// IgnoreLczValues; any other context keeps localizable values.
			if (streamingContext.State != StreamingContextStates.Other)
			{
				return false;
			}
			var converterBehavior = streamingContext.Context as LocalizableParameterValuesJsonConverterBehavior?;
			return converterBehavior == LocalizableParameterValuesJsonConverterBehavior.IgnoreLczValues;
		}

		/// <summary>
		/// Writes JSON representation of <see cref="LocalizableParameterValues"/>.
		/// </summary>
		/// <param name="writer">JSON writer.</param>
		/// <param name="value">Object value.</param>
		/// <param name="serializer">JSON serializer.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var parameterValues = value as LocalizableParameterValues;
			if (parameterValues == null)
			{
				throw new UnsupportedTypeException(value.GetType());
			}

			bool ignoreLczValues = GetIsContextIgnoresLcz(serializer.Context);
			writer.WriteStartObject();
			writer.WritePropertyName("ItemUId");
			writer.WriteValue(parameterValues.ItemUId);
			foreach (var item in parameterValues)
			{
				string key = item.Key;
				writer.WritePropertyName(key);
				writer.WriteStartObject();
				var parameterValue = item.Value;
				bool isLczValue = parameterValue.IsLocalizable;
				// The flag is written only when it is true; the reader treats a missing flag as
				// false.
				if (isLczValue)
				{
					writer.WritePropertyName("isLczValue");
					writer.WriteValue(true);
				}

				string parameterStringValue = parameterValue.Value;
				// With IgnoreLczValues, a localizable item keeps only its flag and loses its text;
				// a null value is left out entirely. Both read back as a null value.
				if (ignoreLczValues && isLczValue || parameterStringValue == null)
				{
					writer.WriteEndObject();
				}
				else
				{
					writer.WritePropertyName("value");
					writer.WriteValue(parameterStringValue);
					writer.WriteEndObject();
				}
			}

			writer.WriteEndObject();
		}

		/// <summary>
		/// Reads JSON representation of <see cref="LocalizableParameterValues"/>.
		/// </summary>
		/// <param name="reader">JSON reader.</param>
		/// <param name="objectType">Object type.</param>
		/// <param name="existingValue">Read value.</param>
		/// <param name="serializer">JSON serializer.</param>
		public override object ReadJson(JsonReader reader, System.Type objectType, 
				object existingValue, JsonSerializer serializer) 
		{
			if (objectType != typeof(LocalizableParameterValues))
			{
				throw new UnsupportedTypeException(objectType);
			}
			// Stays null, and null is returned, if "ItemUId" is not the first property found.
			// Properties before it are skipped.
			LocalizableParameterValues parameterValues = null;
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
						// We should save the property name, because calling to reader.Read() changes
						// the value of the property name.
						var key = reader.Value.ToString();
						reader.Read();
						// Converts the token's text with new Guid, so a missing or malformed
						// ItemUId throws.
						if (parameterValues == null && key == "ItemUId")
						{
							parameterValues = new LocalizableParameterValues(new System.Guid(reader.Value.ToString()));
						}
						else if (parameterValues != null)
						{
							var item = GetItem(key, reader);
							parameterValues.Add(item);
						}
						break;
					// Item objects are fully read by GetItem, so the first EndObject seen here
					// closes the outer object.
					case JsonToken.EndObject:
						return parameterValues;
				}
			}

			return parameterValues;
		}

		/// <summary>
		/// Only string and bool can be read by ReadTypedValue; any other T throws
		/// KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<System.Type, JsonToken> _jsonTokenTypes = new Dictionary<System.Type, JsonToken>
		{
			{ typeof(string), JsonToken.String },
			{ typeof(bool), JsonToken.Boolean },
		};

		/// <summary>
		/// Check whether we can work with the object.
		/// </summary>
		/// <param name="objectType">Object type.</param>
		public override bool CanConvert(System.Type objectType)
		{
			return typeof(LocalizableParameterValues).IsAssignableFrom(objectType);
		}
	}
}
