namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections;
	using Newtonsoft.Json;

	#endregion

	#region Class: EnumerableListJsonConverter

	/// <summary>
	/// Writes a sequence as a JSON array of its items; enum items are written as their names.
	/// </summary>
	public class EnumerableListJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IEnumerable).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var items = value as IEnumerable;
			if (items == null) {
				writer.WriteNull();
				return;
			}
			writer.WriteStartArray();
			foreach (object item in items) {
				if (item is Enum) {
					writer.WriteValue(item.ToString());
				} else {
					writer.WriteValue(item);
				}
			}
			writer.WriteEndArray();
		}

		#endregion
	}

	#endregion
}
