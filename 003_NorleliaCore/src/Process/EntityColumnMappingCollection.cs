namespace Norlelia.Core.Process
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization.Formatters;
    using Norlelia.Common;
    using Norlelia.Common.Json;
    using Newtonsoft.Json;

    public class EntityColumnMappingCollection : Collection<EntityColumnMappingItem> {

		#region Constructors: Public

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		public EntityColumnMappingCollection() { }

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		///  <param name="columnsInfo">Коллекция <see cref="Dictionary<String, ProcessSchemaParameterValue>"/>, ключом. которой является
		/// путь до колонки на основании которой возможно построить соответствующую колонку, значением является значение для призванное
		/// установить данную колонку. </param>
		/// <param name="entitySchemaUId">Схема данных, к которой относятся заполняемые колонки.</param>
		public EntityColumnMappingCollection(Dictionary<string, ProcessSchemaParameterValue> columnsInfo, Guid entitySchemaUId) : this() {
			// Each key becomes the column meta path of one item, all items sharing the given
			// schema UId.
			columnsInfo.ForEach(columnValuePair =>
				Add(
					new EntityColumnMappingItem {
						SchemaUId = entitySchemaUId,
						ColumnMetaPath = columnValuePair.Key,
						Value = columnValuePair.Value
					}
				)
			);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Преобразовывает объект <see cref="LocalizableParameterValuesList"/> в экземпляр класса <see cref="EntityColumnMappingCollection"/>
		/// </summary>
		public static explicit operator EntityColumnMappingCollection(LocalizableParameterValuesList localizableList) {
			// A null list gives an empty collection rather than null.
			if (localizableList == null) {
				return new EntityColumnMappingCollection();
			}
			var collection = new EntityColumnMappingCollection();
			foreach (var item in localizableList) {
				var parameterValue = item["parameterValue"];
				ValidateUtilities.CheckDependencyNull(parameterValue, "EntityColumnMappingCollection[parameterValue]");
				// parameterValue holds the app independent JSON written by ToLocalizableList;
				// value and displayValue are put back into it from the separate localizable
				// entries.
				var mappingValue = Json.Deserialize(parameterValue.Value, typeof(ProcessSchemaParameterValue))
								   as ProcessSchemaParameterValue;
				// If parameterValue does not deserialize to a ProcessSchemaParameterValue, the
				// item is still added, with a null Value.
				if (mappingValue != null) {
					var localizableValue = item["value"];
					var localizableDisplayValue = item["displayValue"];
					ValidateUtilities.CheckDependencyNull(localizableValue, "EntityColumnMappingCollection[value]");
					mappingValue.Value = localizableValue.Value;
					// A missing displayValue becomes an empty string rather than null.
					mappingValue.DisplayValue = localizableDisplayValue == null ? string.Empty : localizableDisplayValue.Value;
				}
				var columnMetaPath = item["columnMetaPath"];
				var entitySchemaUId = item["schemaUId"];
				ValidateUtilities.CheckDependencyNull(columnMetaPath, "EntityColumnMappingCollection[columnMetaPath]");
				ValidateUtilities.CheckDependencyNull(entitySchemaUId, "EntityColumnMappingCollection[schemaUId]");
				var mappingItem = new EntityColumnMappingItem {
					ColumnMetaPath = columnMetaPath.Value,
					SchemaUId = new Guid(entitySchemaUId.Value),
					Value = mappingValue
				};
				collection.Add(mappingItem);
			}
			return collection;
		}

		/// <summary>
		/// Фабричный метод, инициализирующий коллекцию соответствий колонок сущностей
		/// на основании переданного значения.
		/// </summary>
		/// <param name="sourceValue">Источник данных</param>
		/// <returns>Коллекция соответствий колонок сущностей</returns>
		public static EntityColumnMappingCollection DeserializeValue(ProcessSchemaParameterValue sourceValue) {
			// The localizable collection takes precedence; the JSON in Value is read only when it
			// is null.
			if (sourceValue.LocalizableCollectionValue != null) {
				return (EntityColumnMappingCollection)sourceValue.LocalizableCollectionValue;
			}
			return DeserializeValue(sourceValue.Value);
		}

		/// <summary>
		/// Фабричный метод, инициализирующий коллекцию соответствий колонок сущностей
		/// на основании переданного значения.
		/// </summary>
		/// <param name="value">Json-представление коллекции.</param>
		/// <returns>Коллекция соответствий колонок сущностей</returns>
		public static EntityColumnMappingCollection DeserializeValue(string value) {
			// Null or empty JSON gives an empty collection, not null.
			if (StringUtilities.IsNullOrEmpty(value)) {
				return new EntityColumnMappingCollection();
			}
			// Returns null when the JSON deserializes to some other type.
			return Json.Deserialize(value, typeof(EntityColumnMappingCollection)) as EntityColumnMappingCollection;
		}

		/// <summary>
		/// Получить значение соответствия колонок сущности в формате json.
		/// </summary>
		/// <returns>Значение соответствия колонок сущности в формате json.</returns>
		public string SerializeValue() {
			// TypeNameHandling.All writes type names into the JSON so the collection and its items
			// come back as the same types; DeserializeValue(string) depends on this to get an
			// EntityColumnMappingCollection back.
			return JsonConvert.SerializeObject(this,
				Formatting.None,
				new JsonSerializerSettings {
					TypeNameHandling = TypeNameHandling.All,
					TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple
				});
		}

		/// <summary>
		/// Returns the <see cref="LocalizableParameterValuesList"/> that contains the local values for mapping item
		/// and app independent values of the mapping item.
		/// </summary>
		/// <param name="dataValueTypeManager">The <see cref="DataValueType"/> local value manager.</param>
		public LocalizableParameterValuesList ToLocalizableList(DataValueTypeManager dataValueTypeManager) {
			ValidateUtilities.CheckArgumentNull(dataValueTypeManager, "dataValueTypeManager");
			var resultList = new LocalizableParameterValuesList();
			foreach (EntityColumnMappingItem item in this) {
				var itemParameterValue = item.Value;
				string itemLocValue = itemParameterValue.Value;
				string itemLocDisplayValue = itemParameterValue.DisplayValue;
				// The value and display value are cleared on the item's own parameter value object
				// before serializing, so parameterValue holds only the app independent part; the
				// cleared fields are restored afterwards.
				itemParameterValue.Value = string.Empty;
				itemParameterValue.DisplayValue = string.Empty;
				string appIndependendValue = JsonConvert.SerializeObject(itemParameterValue,
					Formatting.None,
					new JsonSerializerSettings {
						TypeNameHandling = TypeNameHandling.All,
						TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple
					});
				itemParameterValue.Value = itemLocValue;
				itemParameterValue.DisplayValue = itemLocDisplayValue;
				// Formula values are never marked localizable; other values are only when their
				// data value type is found and is localizable text.
				bool isLocalizableValue = !itemParameterValue.IsFormula;
				if (isLocalizableValue) {
					var itemDataValueType = dataValueTypeManager.FindInstanceByUId(itemParameterValue.DataValueTypeUId);
					isLocalizableValue = itemDataValueType != null && itemDataValueType.IsLocalizableText;
				}
				var localizableValues = new LocalizableParameterValues {
					{ "columnMetaPath", item.ColumnMetaPath, false },
					{ "schemaUId", item.SchemaUId, false },
					{ "value", itemLocValue, isLocalizableValue },
					{ "displayValue", itemLocDisplayValue, isLocalizableValue },
					{ "parameterValue", appIndependendValue, false }
				};
				resultList.Add(localizableValues);
			}
			return resultList;
		}
		#endregion
	}

}
