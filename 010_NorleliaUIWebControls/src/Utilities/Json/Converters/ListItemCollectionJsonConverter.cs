namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	#region Class: ListItemCollectionJsonConverter

	/// <summary>
	/// Writes the items of a list as the client store reads them: an array of objects with the
	/// value and the text of each item.
	/// </summary>
	public class ListItemCollectionJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(ListItemCollection).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			writer.WriteStartArray();
			var items = value as ListItemCollection;
			if (items != null) {
				foreach (ListItem item in items) {
					writer.WriteStartObject();
					writer.WritePropertyName("value");
					writer.WriteValue(item.Value);
					writer.WritePropertyName("text");
					writer.WriteValue(item.Text);
					writer.WriteEndObject();
				}
			}
			writer.WriteEndArray();
		}

		#endregion
	}

	#endregion
}
