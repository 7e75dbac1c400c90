namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;

	#endregion

	#region Class: RawStringJsonConverter

	/// <summary>
	/// Writes a string as it stands, without quotes, so that it reaches the client as script
	/// (a function, a validator, a scope expression).
	/// </summary>
	public class RawStringJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(string);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			string text = value as string;
			if (string.IsNullOrEmpty(text)) {
				writer.WriteNull();
				return;
			}
			writer.WriteRawValue(text);
		}

		#endregion
	}

	#endregion
}
