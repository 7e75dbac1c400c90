using System;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	/// <summary>
	/// Контроль вывода коллекции <see cref="SilverlightScriptableEventCollection"/> в формате JSON.
	/// </summary>
	public class SilverlightScriptableEventCollectionJsonConverter : NorleliaJsonConverter
	{

        /// <summary>
        /// Существует ли конвертор для указанного типа объекта.
        /// </summary>
        /// <param name="objectType">Тип объекта.</param>
        /// <returns>Возвращает флаг может ли конвертер обработать данный тип объекта.</returns>
        public override bool CanConvert(Type objectType)
        { 
            // Matches derived collection types too, since IsAssignableFrom is used.
            return typeof(SilverlightScriptableEventCollection).IsAssignableFrom(objectType); 
        }

        /// <summary>
        /// Записывает объект <see cref="SilverlightScriptableEventCollection"/> в формате JSON в указанный объект 
        /// <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">Объект <see cref="JsonWriter"/>, в который осуществлять запись.</param>
        /// <param name="value">
        /// Объект <see cref="SilverlightScriptableEventCollection"/>, значение которого будет записано в формате JSON.
        /// </param>
        /// <param name="serializer">Сериализатор объектов в формат JSON.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
            // A null collection writes nothing, while an empty one writes [].
            if (value == null) {
                return;
            }
            writer.WriteStartArray();
			// Only each event's Name is sent, giving a flat array of strings such as ["a","b"]; no
			// other event data reaches the client.
			foreach (SilverlightScriptableEvent item in (SilverlightScriptableEventCollection) value) {
				writer.WriteValue(item.Name);
			}
			writer.WriteEndArray();
		}
	}
}
