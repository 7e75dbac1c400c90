/*
 * Converts the loaded column values of an entity into a name-to-value dictionary for network
 * transfer, renaming each column by the map passed to Serialize. Map keys missing from the schema,
 * or whose values are not loaded, are skipped, so the result can hold fewer entries than the map.
 * Lookup columns become LookupValue objects, and the rest become strings or their raw value.
 */
using System;
using Norlelia.Common;
using System.Collections.Generic;
using System.Text;
using Norlelia.Core.Entities;

namespace Norlelia.Core.ServiceModelContract
{

	#region Class: EntitySerializer

	/// <summary>
	/// Сериализатор экземпляра сущности для передачи по сети.
	/// </summary>
	internal class EntitySerializer : IEntitySerializer
	{

		#region Methods: Public

		/// <summary>
		/// Выполняет сериализацию документа.
		/// </summary>
		/// <param name="entity">Сущность.</param>
		/// <param name="columnNameMap">Сопоставление имён колонок в сущности и результирующем объекте.</param>
		/// <returns>Сериализованный объект сущности.</returns>
		public Dictionary<string, object> Serialize(Entity entity, Dictionary<string, string> columnNameMap){
			ValidateUtilities.CheckArgumentNull(entity, "entity");
			ValidateUtilities.CheckArgumentNull(columnNameMap, "columnNameMap");
			var serializedFormData = new Dictionary<string, object>();
			// Dictionary.Add throws on a repeated key, so two map entries with the same output
			// name make the whole call fail.
			foreach (var columnName in columnNameMap) {
				string outputColumnName = columnName.Value;
				string schemacolumnName = columnName.Key;
				EntitySchemaColumn entitySchemaColumn = entity.Schema.Columns.FindByName(schemacolumnName);
				if (entitySchemaColumn == null) {
					continue;
				}
				if (!entity.IsColumnValueLoaded(entitySchemaColumn.ColumnValueName)) {
					continue;
				}
				if (entitySchemaColumn.IsLookupType) {
					var typedColumnValue = entity.GetTypedColumnValue<Guid>(entitySchemaColumn.ColumnValueName);
					// An empty Guid lookup is written as an empty string, not as a LookupValue.
					if (typedColumnValue.IsEmpty()) {
						serializedFormData.Add(outputColumnName, string.Empty);
						continue;
					}
					string displayValue = string.Empty;
					Guid imageId = Guid.Empty;
					// The display, image and color parts each keep their empty default when the
					// referenced schema has no such column or its value was not loaded.
					if (entitySchemaColumn.ReferenceSchema.PrimaryDisplayColumn != null && 
						entity.GetIsColumnValueLoaded(entitySchemaColumn.DisplayColumnValueName)) {
						displayValue = entity.GetTypedColumnValue<string>(entitySchemaColumn.DisplayColumnValueName);
					}
					EntitySchemaColumn primaryImageColumn = entitySchemaColumn.ReferenceSchema.PrimaryImageColumn;
					if (primaryImageColumn != null && primaryImageColumn.DataValueType is ImageLookupDataValueType && 
						entity.GetIsColumnValueLoaded(entitySchemaColumn.PrimaryImageColumnValueName)) {
						imageId = entity.GetTypedColumnValue<Guid>(entitySchemaColumn.PrimaryImageColumnValueName);
					}
					EntitySchemaColumn primaryColorColumn = entitySchemaColumn.ReferenceSchema.PrimaryColorColumn;
					string colorValue = string.Empty;
					if (primaryColorColumn != null && primaryColorColumn.DataValueType is ColorDataValueType && 
						entity.GetIsColumnValueLoaded(entitySchemaColumn.PrimaryColorColumnValueName)) {
						colorValue = entity.GetTypedColumnValue<string>(entitySchemaColumn.PrimaryColorColumnValueName);
					}
					serializedFormData.Add(outputColumnName, new LookupValue {
						Value = typedColumnValue,
						DisplayValue = displayValue,
						PrimaryImageValue = imageId,
						PrimaryColorValue = colorValue
					});
				} else {
					string serialized = null;
					// Guid columns are read as strings so that they leave as text.
					if (entitySchemaColumn.DataValueType.ValueType == typeof(Guid)) {
						serialized = entity.GetTypedColumnValue<string>(entitySchemaColumn.ColumnValueName);
					}
					object value = entity.GetColumnValue(entitySchemaColumn.ColumnValueName);
					if ((entitySchemaColumn.DataValueType is DateTimeDataValueType) && (value != null)) {
						// Only DateTime values get their kind reset to Unspecified; any other
						// non-null value goes to the serializer unchanged.
						if (value is DateTime dateTime) {
							value = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
						}
						serialized = DateTimeDataValueType.Serialize(value, TimeZoneInfo.Utc);
					}
					if (entitySchemaColumn.DataValueType.IsBinary) {
						if (value is byte[] bytes) {
							// The whole byte array is decoded as UTF-8 text.
							serialized = Encoding.UTF8.GetString(bytes, default(int), bytes.Length);
						}
					}
					// Fallback order: the converted string, then the raw value read again, then an
					// empty string when that is null.
					serializedFormData.Add(outputColumnName, serialized ?? (entity.GetColumnValue(entitySchemaColumn.ColumnValueName) ?? string.Empty));
				}
			}
			return serializedFormData;
		}
		#endregion
	}

	#endregion

}
