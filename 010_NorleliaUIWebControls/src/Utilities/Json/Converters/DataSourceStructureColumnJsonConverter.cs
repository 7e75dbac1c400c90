/*
 * Writes one data source structure column as a JSON object for the client and keeps the payload
 * small. The properties metaPath, metaPathCaption, isVisible, orderDirection and subFilters are
 * always written, while most others appear only when they differ from an assumed default or are
 * non-empty. The column's data value type goes to a type-specific converter chosen by runtime
 * type, so its extra properties nest under dataValueType. The collection converter creates one
 * instance per array and calls WriteJson for each column.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class DataSourceStructureColumnJsonConverter : NorleliaJsonConverter
	{
		private readonly UserConnection _userConnection;
		private readonly DataSource _dataSource;

		/// <summary>
		/// Throws ArgumentNullException when dataSource is null; the connection is stored without a
		/// check.
		/// </summary>
		public DataSourceStructureColumnJsonConverter(UserConnection userConnection, DataSource dataSource)
		{
			_userConnection = userConnection;
			if (dataSource == null) {
				throw new ArgumentNullException("dataSource");
			}
			_dataSource = dataSource;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A value that is not a DataSourceStructureColumn, including null, writes nothing at
			// all, not even null, so inside an array that element is simply absent.
			var column = value as DataSourceStructureColumn;
			if (column == null) {
				return;
			}
			writer.WriteStartObject();
			// An empty Guid counts as no identifier, so uId is omitted rather than sent.
			if (!GuidUtilities.IsEmpty(column.UId)) {
				writer.WritePropertyName("uId");
				writer.WriteValue(column.UId.ToString());
			}
			writer.WritePropertyName("metaPath");
			writer.WriteValue(column.MetaPath);
			writer.WritePropertyName("metaPathCaption");
			writer.WriteValue(column.MetaPathCaption);
			if (column.SchemaColumn != null) {
				writer.WritePropertyName("schemaColumnUId");
				writer.WriteValue(column.SchemaColumn.UId.ToString());
			}
			writer.WritePropertyName("isVisible");
			writer.WriteValue(column.IsVisible);
			// The flags hideable, resizable and sortable are written only when false, while
			// menuDisabled, isLookup, isAlwaysSelect and required are written only when true. A
			// missing flag therefore stands for the opposite value.
			if (!column.IsHideable) {
				writer.WritePropertyName("hideable");
				writer.WriteValue(column.IsHideable);
			}
			if (!string.IsNullOrEmpty(column.Name)) {
				writer.WritePropertyName("name");
				writer.WriteValue(column.Name);
			}
			if (column.MenuDisabled) {
				writer.WritePropertyName("menuDisabled");
				writer.WriteValue(column.MenuDisabled);
			}
			if (!column.IsResizable) {
				writer.WritePropertyName("resizable");
				writer.WriteValue(column.IsResizable);
			}
			if (!column.IsSortable) {
				writer.WritePropertyName("sortable");
				writer.WriteValue(column.IsSortable);
			}
			// A width of 100 is left out; a width of 150 is written as "width":150.
			if (column.Width != 100) {
				writer.WritePropertyName("width");
				writer.WriteValue(column.Width);
			}
			if (column.Caption.HasValue) {
				writer.WritePropertyName("caption");
				writer.WriteValue(column.Caption.Value);
			}
			if (column.IsLookup) {
				writer.WritePropertyName("isLookup");
				writer.WriteValue(column.IsLookup);
			}
			// Each dictionary entry becomes {referenceSchemaUId, referenceSchemaCaption}. The
			// values go through Json.Serialize and then WriteRawValue, so the already-encoded JSON
			// string text is inserted as is.
			if (column.ReferenceSchemaList != null && column.ReferenceSchemaList.Count > 0) {
				writer.WritePropertyName("referenceSchemaList");
				writer.WriteStartArray();
				foreach (var item in column.ReferenceSchemaList) {
					writer.WriteStartObject();
					writer.WritePropertyName("referenceSchemaUId");
					writer.WriteRawValue(Common.Json.Json.Serialize(item.Key.ToString()));
					writer.WritePropertyName("referenceSchemaCaption");
					writer.WriteRawValue(Common.Json.Json.Serialize(item.Value));
					writer.WriteEndObject();
				}
				writer.WriteEndArray();
			}
			// The string properties from here on follow one rule: null or empty means omitted. The
			// ref* keys are shortened names for the ReferenceSchema* members.
			if (!string.IsNullOrEmpty(column.SourceSchemaUIdColumnValueName)) {
				writer.WritePropertyName("sourceSchemaUIdColumnValueName");
				writer.WriteValue(column.SourceSchemaUIdColumnValueName);
			}
			if (column.IsAlwaysSelect) {
				writer.WritePropertyName("isAlwaysSelect");
				writer.WriteValue(column.IsAlwaysSelect);
			}
			writer.WritePropertyName("orderDirection");
			// The enum is written by name, for example "None", not by number; orderPosition
			// follows only when a direction is set.
			writer.WriteValue(Enum.GetName(typeof(OrderDirection), column.OrderDirection));
			if (column.OrderDirection != OrderDirection.None) {
				writer.WritePropertyName("orderPosition");
				writer.WriteValue(column.OrderPosition);
			}
			if (column.AggregationType != AggregationType.None) {
				writer.WritePropertyName("aggregationType");
				writer.WriteValue(Enum.GetName(typeof(AggregationType), column.AggregationType));
			}
			if (column.SummaryAggregationType != AggregationType.None) {
				writer.WritePropertyName("summaryAggregationType");
				writer.WriteValue(Enum.GetName(typeof(AggregationType), column.SummaryAggregationType));
			}
			// CanEdit is the level that gets omitted; any other right level is written by name.
			if (column.ColumnRightLevel != EntitySchemaColumnRightLevel.CanEdit) {
				writer.WritePropertyName("columnRightLevel");
				writer.WriteValue(Enum.GetName(typeof(EntitySchemaColumnRightLevel), column.ColumnRightLevel));
			}
			if (!string.IsNullOrEmpty(column.ValueColumnName)) {
				writer.WritePropertyName("valueColumnName");
				writer.WriteValue(column.ValueColumnName);
			}
			if (!string.IsNullOrEmpty(column.DisplayColumnName)) {
				writer.WritePropertyName("displayColumnName");
				writer.WriteValue(column.DisplayColumnName);
			}
			if (!string.IsNullOrEmpty(column.EntitySchemaManagerName)) {
				writer.WritePropertyName("entitySchemaManagerName");
				writer.WriteValue(column.EntitySchemaManagerName);
			}
			if (!string.IsNullOrEmpty(column.ValueListSchemaManagerName)) {
				writer.WritePropertyName("valueListSchemaManagerName");
				writer.WriteValue(column.ValueListSchemaManagerName);
			}
			if (!string.IsNullOrEmpty(column.ReferenceSchemaName)) {
				writer.WritePropertyName("refSchemaName");
				writer.WriteValue(column.ReferenceSchemaName);
			}
			if (!GuidUtilities.IsEmpty(column.ReferenceSchemaUId)) {
				writer.WritePropertyName("refSchemaUId");
				writer.WriteValue(column.ReferenceSchemaUId.ToString());
			}
			if (!string.IsNullOrEmpty(column.ReferenceValueListSchemaName)) {
				writer.WritePropertyName("refValueListSchemaName");
				writer.WriteValue(column.ReferenceValueListSchemaName);
			}
			if (!GuidUtilities.IsEmpty(column.ReferenceValueListSchemaUId)) {
				writer.WritePropertyName("refValueListSchemaUId");
				writer.WriteValue(column.ReferenceValueListSchemaUId.ToString());
			}
			if (!string.IsNullOrEmpty(column.ReferenceSchemaPrimaryColumnName)) {
				writer.WritePropertyName("refSchemaPrimaryColumnName");
				writer.WriteValue(column.ReferenceSchemaPrimaryColumnName);
			}
			if (!string.IsNullOrEmpty(column.ReferenceSchemaPrimaryDisplayColumnName)) {
				writer.WritePropertyName("refSchemaPrimaryDisplayColumnName");
				writer.WriteValue(column.ReferenceSchemaPrimaryDisplayColumnName);
			}
			if (!string.IsNullOrEmpty(column.ReferenceSchemaPrimaryImageColumnName)) {
				writer.WritePropertyName("refSchemaPrimaryImageColumnName");
				writer.WriteValue(column.ReferenceSchemaPrimaryImageColumnName);
			}
			// Only the property name is written here; the chosen converter writes the value
			// object. The checks run in order and the first matching type wins, so a subclass of
			// TextDataValueType still gets the text converter. Any other type gets the base
			// converter, whose extra-properties hook writes nothing.
			if (column.DataValueType != null) {
				writer.WritePropertyName("dataValueType");
				JsonConverter dataValueTypeConverter;
				if (column.DataValueType is TextDataValueType) {
					dataValueTypeConverter = new TextDataValueTypeJsonConverter();
				} else if (column.DataValueType is IntegerDataValueType) {
					dataValueTypeConverter = new IntegerDataValueTypeJsonConverter();
				} else if (column.DataValueType is FloatDataValueType) {
					dataValueTypeConverter = new FloatDataValueTypeJsonConverter();
				} else {
					dataValueTypeConverter = new DataValueTypeJsonConverter();
				}
				dataValueTypeConverter.WriteJson(writer, column.DataValueType, serializer);
			}
			if (!string.IsNullOrEmpty(column.DateTimeValueTypeKind)) {
				writer.WritePropertyName("dateTimeValueTypeKind");
				writer.WriteValue(column.DateTimeValueTypeKind);
			}
			if (column.Required) {
				writer.WritePropertyName("required");
				writer.WriteValue(column.Required);
			}
			// subFilters is written unconditionally and is the last property of the column object.
			writer.WritePropertyName("subFilters");
			writer.WriteValue(column.SubFilters);
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Accepts DataSourceStructureColumn and any subclass of it.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return typeof(DataSourceStructureColumn).IsAssignableFrom(objectType);
		}
	}
}
