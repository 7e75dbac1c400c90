/*
 * Writes a Point as a JSON object with x and y properties. WritePointValue sends DateTime
 * coordinates through CtorDateTimeJsonConverter as raw text and writes all other values with the
 * writer's normal WriteValue.
 */
namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	#region Class: PointJsonConverter

	internal class PointJsonConverter: NorleliaJsonConverter
	{
		#region Methods: Private

		private void WritePointValue(JsonWriter writer, object value) {
			if (value is DateTime) {
				// WriteRawValue puts the returned string in unquoted, so a DateTime appears as the
				// exact text CtorDateTimeJsonConverter returns, not as a JSON string.
				writer.WriteRawValue(CtorDateTimeJsonConverter.WriteJson((DateTime) value));
				return;
			}
			writer.WriteValue(value);
		}

		#endregion

		#region Methods: Public

		public virtual void WriteJson(JsonWriter writer, Point point) {
			// A null point, including a non-Point passed through the object overload, writes no
			// token.
			if (point == null) return;
			writer.WriteStartObject();
			writer.WritePropertyName("x");
			WritePointValue(writer, point.X);
			writer.WritePropertyName("y");
			WritePointValue(writer, point.Y);
			writer.WriteEndObject();
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(Point).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			WriteJson(writer, value as Point);
		}

		#endregion
	}

	#endregion
}
