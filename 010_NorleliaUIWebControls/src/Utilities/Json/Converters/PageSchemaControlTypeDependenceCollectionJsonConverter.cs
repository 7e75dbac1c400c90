/*
 * Writes a PageSchemaControlTypeDependenceCollection as a JSON array of objects with childType and
 * type properties, or as JSON null when the collection is absent or empty. CanConvert accepts that
 * collection type and any type assignable to it.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
    using System;
    using Newtonsoft.Json;
    using Norlelia.Common;
    using Norlelia.Common.Json;
    using Norlelia.UI.WebControls.Controls;

    /// <summary>
    /// Контроль вывода коллекции <see cref="PageSchemaControlTypeDependenceCollection"/> в формате JSON.
    /// </summary>
    public class PageSchemaControlTypeDependenceCollectionJsonConverter : NorleliaJsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var list = value as PageSchemaControlTypeDependenceCollection;
            // A null value, a value of another type (the as-cast yields null) and an empty
            // collection all give the same null token, never an empty array.
            if (list == null || list.Count == 0) {
                writer.WriteNull();
                return;
            }
            writer.WriteStartArray();
            foreach (PageSchemaControlTypeDependence item in list) {
                writer.WriteStartObject();
                writer.WritePropertyName("childType");
                // childType holds the Name of the ChildType member, while type holds the ToString
                // text of Type passed through StringUtilities.ToLowerCamelCase.
                writer.WriteValue(item.ChildType.Name);
                writer.WritePropertyName("type");
                writer.WriteValue(StringUtilities.ToLowerCamelCase(item.Type.ToString()));
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(PageSchemaControlTypeDependenceCollection).IsAssignableFrom(objectType);
        }
    }
}
