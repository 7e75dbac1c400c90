using System;
using Newtonsoft.Json;

namespace Norlelia.Core.ServiceModelContract
{
	/// <summary>
	/// JsonRaw is a string but not converting content to a string (serializes directly)
	/// </summary>
	[JsonConverter(typeof(RawJsonConverter))]
	public class JsonRaw
	{
		#region Class: RawJsonConverter

		/// <summary>
		/// Writes Value verbatim into the output with no escaping, so Value must already be
		/// well-formed JSON.
		/// </summary>
		private class RawJsonConverter : JsonConverter
		{
			#region Methods: Public

			/// <summary>
			/// Write-only: returning false keeps Json.NET from calling ReadJson.
			/// </summary>
			public override bool CanRead => false;

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				// A JsonRaw without a value is written as JSON null instead of raw text.
				if (value is JsonRaw raw && raw.Value != null)
				{
					writer.WriteRawValue(raw.Value);
				}
				else
				{
					writer.WriteNull();
				}
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer)
			{
				// Never reached in normal use, since CanRead is false.
				throw new NotSupportedException();
			}

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(JsonRaw);
			}

			#endregion
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates new instance of JsonRaw class
		/// </summary>
		/// <param name="value">Raw JSON string</param>
		/// <returns>JsonRaw object</returns>
		public static JsonRaw Create(string value)
		{
			// Null input yields null rather than a wrapper, so a JsonRaw never holds a null Value
			// through this factory.
			return value == null ? null : new JsonRaw(value);
		}

		private JsonRaw(string value)
		{
			Value = value;
		}

		public string Value { get; }

		#endregion
	}
}
