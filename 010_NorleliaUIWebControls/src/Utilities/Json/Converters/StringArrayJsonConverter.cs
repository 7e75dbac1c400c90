/*
 * Writes any IEnumerable<string> as a flat JSON array, with items in enumeration order.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;

	#endregion

	#region Class: StringArrayJsonConverter

	/// <summary>
	/// Writes a sequence of strings as a JSON array of strings.
	/// </summary>
	public class StringArrayJsonConverter : ArrayJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IEnumerable<string>).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var items = value as IEnumerable<string>;
			// Null, or a value of another type, gives JSON null, not an empty array.
			if (items == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteStartArray();
			// A null item is written as JSON null, so ["a", null] stays two elements.
			foreach (string item in items) {
				writer.WriteValue(item);
			}
			writer.WriteEndArray();
		}

		#endregion
	}

	#endregion
}
