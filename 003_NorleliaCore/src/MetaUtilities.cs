/*
 * Turns a meta item's JSON metadata into readable JSON by replacing internal meta property names
 * with the names given by the design-mode class descriptor of its type.
 * GetReadableMetaItemMetaData serializes the item and passes the text to GetReadableMetaData.
 * GetReadableMetaData builds the name map and parses the text. The private recursive converter
 * then renames properties in place throughout the tree. GetObjectPropertyUId separately reads the
 * UId declared by a MetaTypePropertyAttribute on a named property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Norlelia.Common;
using Norlelia.Common.Json;

namespace Norlelia.Core {
	#region Class: MetaUtilities

	public static class MetaUtilities
	{
		/// <summary>
		/// Private backing field of a JProperty's name, reached by reflection because Name has no
		/// setter. Writing to it renames the property without rebuilding the token tree.
		/// </summary>
		private static readonly FieldInfo _propertyNameFiledMemberInfo = typeof(JProperty).GetField("_name",
			BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>
		/// Walks the properties depth-first. A name found in the map is replaced by the mapped
		/// item's Name, and other names keep their text. With toLowerCamelCase, every resulting
		/// name is also converted. Recursion enters object values and objects that are direct array
		/// elements, but not arrays nested inside arrays.
		/// </summary>
		private static void ConvertMetaNamesToReadable(JEnumerable<JProperty> jsonData,
				Dictionary<string, DesignModePropertyMapItem> metaPropertyNameMap, bool toLowerCamelCase = false) {
			foreach (JProperty jsonMetaData in jsonData) {
				string propertyName = jsonMetaData.Name;
				if (metaPropertyNameMap.ContainsKey(propertyName)) {
					propertyName = metaPropertyNameMap[propertyName].Name;
				}
				// Заменить имя в свойстве
				_propertyNameFiledMemberInfo.SetValue(jsonMetaData, toLowerCamelCase
					? StringUtilities.ToLowerCamelCase(propertyName) : propertyName);
				// При необходимости обработка вложенных структур свойств
				if (jsonMetaData.Value.Type == JTokenType.Object) {
					ConvertMetaNamesToReadable(jsonMetaData.Value.Children<JProperty>(), metaPropertyNameMap,
						toLowerCamelCase);
				}
				if (jsonMetaData.Value.Type == JTokenType.Array) {
					foreach (JToken arrayItem in jsonMetaData.Value) {
						if (arrayItem.Type == JTokenType.Object) {
							ConvertMetaNamesToReadable(arrayItem.Children<JProperty>(), metaPropertyNameMap,
								toLowerCamelCase);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks up a public property by name on the runtime type of source and returns the UId
		/// from its first MetaTypePropertyAttribute, inherited ones included. A null source, an
		/// empty name, a missing property or a missing attribute each throw instead of returning a
		/// value.
		/// </summary>
		public static Guid GetObjectPropertyUId(object source, string propertyName) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (string.IsNullOrEmpty(propertyName)) {
				throw new ArgumentNullOrEmptyException("propertyName");
			}
			PropertyInfo propertyInfo = source.GetType().GetProperty(propertyName);
			if (propertyInfo == null) {
				string sourceTypeName = source.GetType().ToString();
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"MetaUtilities.Exception.NotExists.Property"), sourceTypeName, propertyName));
			}
			var attributes = propertyInfo.GetCustomAttributes(typeof(MetaTypePropertyAttribute), true);
			if (attributes == null || attributes.Length == 0) {
				string sourceTypeName = source.GetType().ToString();
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"MetaUtilities.Exception.NotExists.MetaTypeProperty"), sourceTypeName, propertyName));
			}
			return ((MetaTypePropertyAttribute)attributes[0]).UId;
		}

		/// <summary>
		/// Writes the item's metadata with default values included and names quoted, renames it
		/// through GetReadableMetaData, and returns it indented.
		/// </summary>
		public static string GetReadableMetaItemMetaData(UserConnection userConnection, MetaItem metaItem, bool toLowerCamelCase) {
			var stringBuilder = new StringBuilder();
			var setting = new JsonDataWriterSettings() {
				WriteDefValues = true,
				QuoteName = true
			};
			using (var writer = new StringWriter(stringBuilder)) {
				using (var jsonWriter = new JsonDataWriter(setting, writer)) {
					metaItem.WriteMetaData(jsonWriter);
				}
			}
			string metaData = stringBuilder.ToString();
			metaData = GetReadableMetaData(userConnection, metaData, metaItem.GetType(), toLowerCamelCase);
			metaData = Json.FormatJsonString(metaData, Formatting.Indented);
			return metaData;
		}

		/// <summary>
		/// The name map comes from the class descriptor resolved for type in the user's workspace.
		/// Parsing with DateParseHandling.None keeps date-like strings as plain strings, so they
		/// are written back unchanged. The parsed root is cast to JObject, so the metadata must be
		/// a JSON object.
		/// </summary>
		public static string GetReadableMetaData(UserConnection userConnection, string metaData, Type type,
				bool toLowerCamelCase) {
			// Определить мету свойств JSON данных с метаинформацией
			var designModeClassResolver = new DesignModeClassResolver();
			DesignModeClassDescriptor classDescriptor = designModeClassResolver.ResolveClass(type,
				userConnection.Workspace, DesignModeItemKind.All, DesignModeUsageType.Available);
			var propertyNameMap = new Dictionary<string, DesignModePropertyMapItem>();
			classDescriptor.GetMetaPropertyNameMap(designModeClassResolver, propertyNameMap);

			// Обработать JSON строку с метаданными - заменить имена мета свойств на читаемые
			var options = new JsonSerializerSettings {DateParseHandling = DateParseHandling.None};
			var jsonData = (JObject)Json.Deserialize(metaData, options);
			ConvertMetaNamesToReadable(jsonData.Children<JProperty>(), propertyNameMap, toLowerCamelCase);

			// Выполнить сериализацию обратно в метаданные с читаемыми именами свойств
			return Json.Serialize(jsonData);
		}
	}
	#endregion
}
