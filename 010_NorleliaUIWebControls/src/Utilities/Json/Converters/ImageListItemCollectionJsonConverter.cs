namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
    using System;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Norlelia.Common.Json;
    using Norlelia.UI.WebControls.Controls;

    /// <summary>
    /// Контроль вывода коллекции <see cref="ImageListItemCollection"/> в формате JSON.
    /// </summary>
    public class ImageListItemCollectionJsonConverter : NorleliaJsonConverter
    {
        /// <summary>
        /// Существует ли конвертор для указанного типа объекта.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Возвращает флаг может ли конвертер обработать данный тип объекта.</returns>
        public override bool CanConvert(Type objectType)
        {
            return typeof(ImageListItemCollection).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Записывает объект <see cref="ImageListItemCollection"/> в формате JSON в указанный объект 
        /// <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">Объект <see cref="JsonWriter"/>, в который осуществлять запись.</param>
        /// <param name="value">
        /// Объект <see cref="ImageListItemCollection"/>, значение которого будет записано в формате JSON.
        /// </param>
        /// <param name="serializer">Сериализатор объектов в формат JSON.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) {
                return;
            }
            // Built by hand and passed through WriteRawValue, so the writer adds no quoting or
            // escaping of its own; keys are bare identifiers, e.g.
            // [{uid:"x",caption:"A",name:"b"}].
            var result = new StringBuilder("[");
            bool addSeparator = false;
            foreach (ImageListItem item in (ImageListItemCollection) value) {
                // The comma goes before every item except the first, so an empty collection yields
                // "[]".
                if (addSeparator) {
                    result.Append(",");
                }
                addSeparator = true;
                result.Append("{uid:\"");
                result.Append(item.UId.ToString());
                result.Append("\",caption:");
                // Caption and Name are serialized as JSON strings rather than pasted in raw; uid
                // is inserted as plain text between literal quotes.
                result.Append(Json.Serialize((string)item.Caption));
                result.Append(",name:");
                result.Append(Json.Serialize(item.Name));
                result.Append("}");
            }
            result.Append("]");
            writer.WriteRawValue(result.ToString());
        }

        /// <summary>
        /// Читает JSON из строки.
        /// </summary>
        /// <param name="json">Строка JSON.</param>
        /// <returns>Возвращает заполненный объект <see cref="ImageListItemCollection"/>.</returns>
        public static ImageListItemCollection ReadJson(string json)
        {
            // Input that does not parse to a JSON array gives null rather than an empty
            // collection; a missing uid, caption or name reaches Add as null.
            JArray obj = Json.Deserialize(json) as JArray;
            if (obj == null) {
                return null;
            }
            ImageListItemCollection result = new ImageListItemCollection();
            foreach (JToken item in obj.Children()) {
              result.Add(item.Value<string>("uid"), item.Value<string>("caption"), item.Value<string>("name"));
            }
            return result;
        }
    }
}
