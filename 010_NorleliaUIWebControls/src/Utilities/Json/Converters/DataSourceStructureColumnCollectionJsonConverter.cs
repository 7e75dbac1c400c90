/*
 * Turns a column collection into a JSON array. Each column is written through one
 * DataSourceStructureColumnJsonConverter built from the collection's owner, and an empty
 * collection gives [].
 */
using System;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class DataSourceStructureColumnCollectionJsonConverter : NorleliaJsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var columns = (DataSourceStructureColumnCollection)value;
			// The owner's OwnerDataSource must not be null, because the column converter's
			// constructor throws ArgumentNullException for it.
			var converter = new DataSourceStructureColumnJsonConverter(columns.Owner.UserConnection, columns.Owner.OwnerDataSource);
			writer.WriteStartArray();
			foreach (var column in columns) {
				converter.WriteJson(writer, column, serializer);
			}
			writer.WriteEndArray();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(DataSourceStructureColumnCollection).IsAssignableFrom(objectType);
		}
	}
}
