/*
 * Adds the integer type's minValue and maxValue, always both, to the object written by the base
 * data value type converter.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Core;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class IntegerDataValueTypeJsonConverter : DataValueTypeJsonConverter
	{
		public override void WriteAddtionalProperties(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			if (value == null) {
				return;
			}
			// A value of any other type makes this cast throw InvalidCastException.
			var numericDataValueType = (IntegerDataValueType)value;
			writer.WritePropertyName("minValue");
			writer.WriteValue(numericDataValueType.MinValue);
			writer.WritePropertyName("maxValue");
			writer.WriteValue(numericDataValueType.MaxValue);
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(IntegerDataValueType).IsAssignableFrom(objectType);
		}
	}
}
