namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;

	using Norlelia.Common;
	using Norlelia.Common.Json;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	#endregion

	/// <summary>
	/// Конвертер для записи свойств ControlImage.
	/// </summary>
	public class ProcessSchemaParameterValueJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Private

		/// <summary>
		/// Записывает свойства ControlImage в writer.
		/// </summary>
		/// <param name="writer">Писатель.</param>
		/// <param name="source">Контрол, информация о котором записывается в writer.</param>
		private static void WriteControlImage(JsonWriter writer, Object source) {
			// Anything that is not a ProcessSchemaParameterValue, including null, is skipped
			// silently, so the writer gets no token at all, not even a JSON null.
			if (source == null || !(source is ProcessSchemaParameterValue)) {
				return;
			}
			// A null writer is also a silent no-op rather than an exception.
			if (writer == null) {
				return;
			}
			ProcessSchemaParameterValue value = (ProcessSchemaParameterValue)source;
			// Each field is serialized to a JSON fragment on its own and written raw, so the
			// writer's own settings do not change how the values are formatted.
			writer.WriteStartObject();
			{
				writer.WritePropertyName("source");
				// Source goes out as its enum name, not its number; renaming an enum member
				// changes what the designer receives.
				writer.WriteRawValue(Json.Serialize(value.Source.ToString()));
				writer.WritePropertyName("value");
				writer.WriteRawValue(Json.Serialize(value.Value));
				writer.WritePropertyName("displayValue");
				writer.WriteRawValue(Json.Serialize(value.DisplayValue));
				writer.WritePropertyName("dataValueTypeUId");
				writer.WriteRawValue(Json.Serialize(value.DataValueTypeUId));
				writer.WritePropertyName("referenceSchemaUId");
				writer.WriteRawValue(Json.Serialize(value.ReferenceSchemaUId));
				writer.WritePropertyName("schemaManagerName");
				writer.WriteRawValue(Json.Serialize(value.SchemaManagerName));
				writer.WritePropertyName("schemaUId");
				writer.WriteRawValue(Json.Serialize(value.SchemaUId));
			}
			writer.WriteEndObject();
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Записывает объект в writer.
		/// </summary>
		/// <param name="writer">Писатель.</param>
		/// <param name="value">Объект, который записывается в writer.</param>
		/// <param name="serializer">Сериализатор.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			// The serializer argument is never used, so callers may pass null, as the provider
			// does.
			WriteControlImage(writer, value);
		}

		/// <summary>
		/// Проверяет - возможна ли конвертация.
		/// </summary>
		/// <param name="objectType">Тип данных для проверки.</param>
		/// <returns>True, если возможна конвертация; false - в противном случае.</returns>
		public override bool CanConvert(System.Type objectType) {
			// Derived types count as convertible too, and WriteJson writes them the same way.
			return typeof(ProcessSchemaParameterValue).IsAssignableFrom(objectType);
		}
		#endregion
	}
}
