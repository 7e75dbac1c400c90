namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Drawing;
	using Newtonsoft.Json;

	#endregion

	#region Class: ColorJsonConverter

	/// <summary>
	/// Writes a <see cref="Color"/> as an HTML color string (#RRGGBB or a known color name) and reads
	/// it back; an empty color is written as an empty string.
	/// </summary>
	public class ColorJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(Color);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var color = value is Color ? (Color)value : Color.Empty;
			writer.WriteValue(color.IsEmpty ? string.Empty : ColorTranslator.ToHtml(color));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			string text = reader.TokenType == JsonToken.Null ? null : Convert.ToString(reader.Value);
			return string.IsNullOrEmpty(text) ? Color.Empty : ColorTranslator.FromHtml(text);
		}

		#endregion
	}

	#endregion
}
