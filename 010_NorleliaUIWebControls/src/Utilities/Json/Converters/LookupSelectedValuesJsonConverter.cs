namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;

	#endregion

	#region Class: LookupSelectedValuesJsonConverter

	/// <summary>
	/// Writes the values selected in a lookup (key to display value) as a JSON object; no values
	/// give an empty object.
	/// </summary>
	public class LookupSelectedValuesJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IDictionary<string, object>).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			writer.WriteStartObject();
			var values = value as IDictionary<string, object>;
			if (values != null) {
				foreach (KeyValuePair<string, object> item in values) {
					writer.WritePropertyName(item.Key);
					writer.WriteValue(item.Value);
				}
			}
			writer.WriteEndObject();
		}

		#endregion
	}

	#endregion
}
