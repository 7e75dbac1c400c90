namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections;
	using Newtonsoft.Json;
	using Norlelia.UI.WebControls.Utilities;

	#endregion

	#region Class: ItemCollectionJsonConverter

	/// <summary>
	/// Writes a collection of items (menu items, tools, tabs) as an array of their client
	/// configurations. Items that write no configuration are left out.
	/// </summary>
	public class ItemCollectionJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IEnumerable).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			writer.WriteStartArray();
			var items = value as IEnumerable;
			if (items != null) {
				foreach (object item in items) {
					var configItem = item as IManualConfigSerialization;
					if (configItem != null) {
						writer.WriteRawValue(configItem.GetClientConfig());
					}
				}
			}
			writer.WriteEndArray();
		}

		#endregion
	}

	#endregion
}
