using System;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.Core.Entities;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	/// <summary>
	/// Конвертер в JSON-формат объекта <see cref="EntityCollection"/>.
	/// </summary>
	public class EntityCollectionJsonConverter : NorleliaJsonConverter
	{
		/// <summary>
		/// Определяет, является ли этот конвертер допустимым конвертером для указанного типа.
		/// </summary>
		/// <param name="objectType">Тип объекта.</param>
		/// <returns>Результат сравнения типов.</returns>
		public override bool CanConvert(Type objectType)
		{
			return typeof(EntityCollection).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// Записывает JSON для данного объекта.
		/// </summary>
		/// <param name="writer">Запись пишет действительный JSON.</param>
		/// <param name="value">Объект <see cref="Object"/>, преобразованный в JSON.</param>
		/// <param name="serializer">Сериализатор вызывает данный конвертер.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Anything that is not an EntityCollection writes nothing, not even an empty array.
			var collection = value as EntityCollection;
			if (collection == null) {
				return;
			}
			// One entity converter is reused for every entity, because it keeps no state.
			var entityConverter = new EntityJsonConverter();
			writer.WriteStartArray();
			foreach (var entity in collection) {
				// A null entity in the collection writes nothing, so it adds no element to the
				// array.
				entityConverter.WriteJson(writer, entity);
			}
			writer.WriteEndArray();
		}
		
		/// <summary>
		/// Читает JSON и возвращает объект указанного типа.
		/// </summary>
		/// <param name="reader">Считыватель для десериализации.</param>
		/// <param name="objectType">Тип объекта.</param>
		/// <param name="existingValue">Уже существующее значение.</param>
		/// <param name="serializer">Сериализатор.</param>
		/// <returns>Заполненный объект указанного типа.</returns>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}
	}
}
