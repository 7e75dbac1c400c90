namespace Norlelia.Common.Serialization
{

	using System;
	using System.Collections.Generic;

	using Newtonsoft.Json;

	/// <summary>
	/// This converter is (because of bug in ServiceStack.Text CSV format serializer/deserializer)
	/// in the case encodes collections (derived from <see cref="IEnumerable{TElement}"/> in the format,
	/// which Newtonsoft.Json writes when TypeNameHandling.Objects setting is used.
	/// </summary>
	/// <typeparam name="T">Type of collection.</typeparam>
	/// <typeparam name="TElement">Type of collection element.</typeparam>
	internal class EmbeddedTypeHandlingEmulationJsonConverter<T, TElement> : JsonConverter<T>
		where T : IEnumerable<TElement>
	{

		#region Constants: Private

		private const string TypePropertyName = "$type";
		private const string ValuesPropertyName = "$values";

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes {"$type": name, "$values": [...]}, the shape Newtonsoft.Json gives collections
		/// under TypeNameHandling. The caller's serializer writes each element, so its settings
		/// apply.
		/// </summary>
		public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer) {
			writer.WriteStartObject();
			writer.WritePropertyName(TypePropertyName);
			var typeName = ReflectionUtilities.GetTypeNameWithoutAssemblyDetails(typeof(T));
			writer.WriteValue(typeName);
			writer.WritePropertyName(ValuesPropertyName);
			writer.WriteStartArray();
			// A null collection is written as an empty $values array, not JSON null. A reader
			// can't tell null from empty.
			if (value != null) {
				value.ForEach(v => serializer.Serialize(writer, v));
			}
			writer.WriteEndArray();
			writer.WriteEndObject();
		}

		public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue,
				JsonSerializer serializer) {
			// Write-only. Deserializing through this converter throws.
			throw new NotSupportedException();
		}

		#endregion

	}

}
