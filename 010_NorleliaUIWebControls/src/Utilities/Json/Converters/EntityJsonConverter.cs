using System;
using System.Web;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	/// <summary>
	/// Конвертер в JSON-формат объекта <see cref="Entity"/>.
	/// </summary>
	public class EntityJsonConverter : NorleliaJsonConverter
	{
		/// <summary>
		/// Определяет, является ли этот конвертер допустимым конвертером для указанного типа.
		/// </summary>
		/// <param name="objectType">Тип объекта.</param>
		/// <returns>Результат сравнения типов.</returns>
		public override bool CanConvert(Type objectType)
		{
			return typeof(Entity).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// Записывает JSON для данного объекта.
		/// </summary>
		/// <param name="writer">Запись пишет действительный JSON.</param>
		/// <param name="value">Объект <see cref="Object"/>, преобразованный в JSON.</param>
		/// <param name="serializer">Сериализатор вызывает данный конвертер.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null) {
				return;
			}
			WriteJson(writer, value as Entity);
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
		
		/// <summary>
		/// Записывает JSON для данного объекта.
		/// </summary>
		/// <param name="writer">Запись пишет действительный JSON.</param>
		/// <param name="entity">Объект <see cref="Entity"/>, преобразованный в JSON.</param>
		public void WriteJson(JsonWriter writer, Entity entity)
		{
			if (entity == null) {
				return;
			}
			writer.WriteStartObject();
			// Only columns whose values were loaded are written. Unloaded columns are left out
			// entirely.
			foreach (EntitySchemaColumn column in entity.Schema.Columns) {
				if (!entity.IsColumnValueLoaded(column.ColumnValueName)) {
					continue;
				}
				string value;
				string propertyName = column.Name;
				bool valueAsJson = false;
				if (!column.IsLookupType) {
					if (column.DataValueType is ColorDataValueType) {
						value = string.Format("{0:X6}", entity.GetTypedColumnValue<string>(column));
					} else if (column.DataValueType is DateTimeDataValueType) {
						var dataValue = entity.GetColumnValue(column);
						// A time-only value comes back as TimeSpan and is read again as DateTime,
						// so the date converter receives a DateTime.
						if (dataValue != null && dataValue.GetType() == typeof(TimeSpan)) {
							dataValue = entity.GetTypedColumnValue<DateTime>(column);
						}
						// The converter returns JSON text, which is why the value is later written
						// raw.
						value = dataValue == null ? null : CtorDateTimeJsonConverter.WriteJson((DateTime)dataValue);
						valueAsJson = true;
					} else if (column.DataValueType is ValueListDataValueType) {
						value = entity.GetColumnDisplayValue(column);
					} else if (column.DataValueType is FloatDataValueType) {
						// Numbers and booleans are written as typed values under ColumnValueName.
						// They skip HTML encoding and the empty check, so 0 and false are still
						// sent.
						writer.WritePropertyName(column.ColumnValueName);
						writer.WriteValue(entity.GetTypedColumnValue<decimal>(column));
						continue;
					} else if (column.DataValueType is IntegerDataValueType) {
						writer.WritePropertyName(column.ColumnValueName);
						writer.WriteValue(entity.GetTypedColumnValue<int>(column));
						continue;
					} else if (column.DataValueType is BooleanDataValueType) {
						writer.WritePropertyName(column.ColumnValueName);
						writer.WriteValue(entity.GetTypedColumnValue<bool>(column));
						continue;
					} else if (column.DataValueType is SecureTextDataValueType) {
						value = entity.GetColumnDisplayValue(column);
					} else {
						value = entity.GetTypedColumnValue<string>(column);
					}
				} else {
					// A lookup's key is written under ColumnValueName only when it is non-empty.
					// The display value goes under DisplayColumnValueName, and only if that value
					// was loaded.
					value = entity.GetTypedColumnValue<string>(column);
					if (!string.IsNullOrEmpty(value)) {
						writer.WritePropertyName(column.ColumnValueName);
						writer.WriteValue(value);
					}
					propertyName = column.DisplayColumnValueName;
					if (!entity.IsColumnValueLoaded(propertyName)) {
						continue;
					}
					value = entity.GetColumnDisplayValue(column);
				}
				if (!string.IsNullOrEmpty(value) && column.DataValueType.UseClientEncoding) {
					// Encoding needs a current HTTP request, because HttpContext.Current is null
					// outside one.
					value = HttpContext.Current.Server.HtmlEncode(value);
				}
				// Null or empty strings are left out rather than written as empty values.
				if (string.IsNullOrEmpty(value)) {
					continue;
				}
				writer.WritePropertyName(propertyName);
				if (valueAsJson) {
					writer.WriteRawValue(value);
				} else {
					writer.WriteValue(value);
				}
				if (!column.IsLookupType) {
					continue;
				}
				value = entity.GetTypedColumnValue<string>(column);
				if (string.IsNullOrEmpty(value)) {
					continue;
				}
				writer.WritePropertyName(column.ColumnValueName);
				writer.WriteValue(value);
			}
			writer.WriteEndObject();
		}
	}
}
