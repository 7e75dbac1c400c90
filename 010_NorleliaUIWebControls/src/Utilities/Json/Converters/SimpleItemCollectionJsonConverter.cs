/*
 * Writes a SimpleItemCollection as one JSON object rather than an array: each item's Name becomes
 * a property key and its Value becomes that property's value, in collection order.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	/// <summary>
	/// Контроль вывода коллекции <see cref="SimpleItemCollection"/> в формате JSON.
	/// </summary>
	public class SimpleItemCollectionJsonConverter : NorleliaJsonConverter
	{

        public override bool CanConvert(Type objectType)
        {
            return typeof(SimpleItemCollection).IsAssignableFrom(objectType);
        }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
            // A null value writes no token at all, not even null.
            if (value == null) {
                return;
            }
            writer.WriteStartObject();
            foreach (SimpleItem item in (SimpleItemCollection) value) {
				// Two items with the same Name produce the same key twice in the object.
				writer.WritePropertyName(item.Name);
				writer.WriteValue(item.Value);
			}
			writer.WriteEndObject();
		}
	}
}
