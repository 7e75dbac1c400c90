/*
 * Adds size to a text type's JSON only when the type is not of maximum size.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Core;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class TextDataValueTypeJsonConverter : DataValueTypeJsonConverter
	{
		public override void WriteAddtionalProperties(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			if (value == null) {
				return;
			}
			var textDataValueType = (TextDataValueType)value;
			// A max-size text type writes no size, so a missing size marks a max-size type.
			if (!textDataValueType.IsMaxSize) {
				writer.WritePropertyName("size");
				writer.WriteValue(textDataValueType.Size);
			}
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(TextDataValueType).IsAssignableFrom(objectType);
		}
	}
}
