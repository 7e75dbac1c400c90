/*
 * Writes an enum as a JSON object holding its type name and its number widened to long, and
 * ReadJson rebuilds the enum from those two properties, so the concrete enum type survives a round
 * trip.
 */
namespace Norlelia.Common.Json
{
	using System;
	using Newtonsoft.Json;

	#region Class: EnumSerializableValueJsonConverter

	/// <summary>
	/// Writes an enum value with its type: { "TypeFullName": type name, "Value": number }, the form
	/// that <see cref="DataReader.GetSerializableObjectValue()"/> reads.
	/// </summary>
	public class EnumSerializableValueJsonConverter : JsonConverter
	{

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return objectType.IsEnum;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			writer.WriteStartObject();
			writer.WritePropertyName(DataWriter.SerializableObjectTypeFullNamePropertyName);
			writer.WriteValue(ReflectionUtilities.GetTypeNameWithoutAssemblyDetails(value.GetType()));
			writer.WritePropertyName(DataWriter.SerializableObjectValuePropertyName);
			writer.WriteValue(Convert.ToInt64(value));
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			// Without a type property, the declared objectType is used.
			Type type = objectType;
			object value = null;
			// Reads name and value pairs until the token after a value is no longer a property
			// name, which is the object's end.
			while (reader.Read() && reader.TokenType == JsonToken.PropertyName) {
				string name = (string)reader.Value;
				reader.Read();
				if (name == DataWriter.SerializableObjectTypeFullNamePropertyName) {
					// The type name must resolve, or Type.GetType throws.
					type = Type.GetType((string)reader.Value, true);
				} else if (name == DataWriter.SerializableObjectValuePropertyName) {
					value = reader.Value;
				}
			}
			return Enum.ToObject(type, value);
		}

		#endregion

	}

	#endregion

}
