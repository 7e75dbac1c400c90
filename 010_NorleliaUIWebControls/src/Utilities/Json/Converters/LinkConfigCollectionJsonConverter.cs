namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
    using System;
    using Newtonsoft.Json;
    using Norlelia.Common.Json;
    using Norlelia.UI.WebControls.Controls;

    /// <summary>
    /// Контроль вывода коллекции <see cref="LinkConfigCollection"/> в формате JSON.
    /// </summary>
    public class LinkConfigCollectionJsonConverter : NorleliaJsonConverter
    {
        /// <summary>
        /// Существует ли конвертор для указанного типа объекта.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Возвращает флаг может ли конвертер обработать данный тип объекта.</returns>
        public override bool CanConvert(Type objectType)
        {
            return typeof(LinkConfigCollection).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Записывает объект <see cref="LinkConfigCollection"/> в формате JSON в указанный объект 
        /// <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">Объект <see cref="JsonWriter"/>, в который осуществлять запись.</param>
        /// <param name="value">
        /// Объект <see cref="LinkConfigCollection"/>, значение которого будет записано в формате JSON.
        /// </param>
        /// <param name="serializer">Сериализатор объектов в формат JSON.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null collection leaves the writer untouched; an empty one writes [].
            if (value == null) {
                return;
            }
            // This uses the writer API, so every value is quoted and escaped by Newtonsoft.Json.
            writer.WriteStartArray();
            foreach (LinkConfig item in (LinkConfigCollection)value) {
                writer.WriteStartObject();
                // linkId and caption are always written, even when null.
                writer.WritePropertyName("linkId");
                writer.WriteValue(item.LinkId);
                writer.WritePropertyName("caption");
                writer.WriteValue((string)item.Caption);
                // Optional properties are left out only when null; an empty string is still
                // written as "".
                if (item.Cls != null) {
                    writer.WritePropertyName("cls");
                    writer.WriteValue(item.Cls);
                }
                if (item.Url != null) {
                    writer.WritePropertyName("url");
                    writer.WriteValue(item.Url);
                }
                if (item.ImageName != null) {
                    writer.WritePropertyName("imageName");
                    writer.WriteValue(item.ImageName);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
    }
}
