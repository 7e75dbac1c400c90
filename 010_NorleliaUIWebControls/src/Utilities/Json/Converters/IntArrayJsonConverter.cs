/*
 * Writes any IEnumerable<int> as a flat JSON array of numbers; a List<int> holding 1 and 2 gives
 * [1,2].
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;

	#endregion

	#region Class: IntArrayJsonConverter

	/// <summary>
	/// Writes a sequence of integers as a JSON array of numbers.
	/// </summary>
	public class IntArrayJsonConverter : ArrayJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IEnumerable<int>).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var items = value as IEnumerable<int>;
			// Null, or a value that is not an IEnumerable<int>, is written as JSON null rather
			// than an empty array.
			if (items == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteStartArray();
			foreach (int item in items) {
				writer.WriteValue(item);
			}
			writer.WriteEndArray();
		}

		#endregion
	}

	#endregion
}
