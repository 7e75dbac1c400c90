/*
 * Adds minValue, maxValue and numericSize to a float type's JSON. It adds precision and
 * useThousandSeparator only when they differ from the defaults 2 and true.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Core;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class FloatDataValueTypeJsonConverter : DataValueTypeJsonConverter
	{
		public override void WriteAddtionalProperties(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			if (value == null) {
				return;
			}
			// The cast throws InvalidCastException for any other type, so this converter suits
			// FloatDataValueType values only.
			var floatDataValueType = (FloatDataValueType)value;
			writer.WritePropertyName("minValue");
			writer.WriteValue(floatDataValueType.MinValue);
			writer.WritePropertyName("maxValue");
			writer.WriteValue(floatDataValueType.MaxValue);
			writer.WritePropertyName("numericSize");
			writer.WriteValue(floatDataValueType.Size);
			// A precision of 2 is omitted; a precision of 4 is written as "precision":4.
			if (floatDataValueType.Precision != 2) {
				writer.WritePropertyName("precision");
				writer.WriteValue(floatDataValueType.Precision);
			}
			if (!floatDataValueType.UseThousandSeparator) {
				writer.WritePropertyName("useThousandSeparator");
				writer.WriteValue(floatDataValueType.UseThousandSeparator);
			}
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(FloatDataValueType).IsAssignableFrom(objectType);
		}
	}
}
