/*
 * Writes a data source structure as an object made of its non-empty names, its filters, its
 * columns and optional quick-view columns. The filters value is wrapped in raw text as a
 * constructor call. The output is therefore a JavaScript expression rather than strict JSON, and a
 * strict JSON parser would reject it.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class DataSourceStructureJsonConvertor : NorleliaJsonConverter
	{
		private readonly UserConnection _userConnection;
		private readonly DataSource _dataSource;
		private readonly DataSourceStructureColumnCollectionJsonConverter _columnsConverter;

		/// <summary>
		/// Rejects a null data source; the connection and data source are passed on to a new
		/// filters converter on each write.
		/// </summary>
		public DataSourceStructureJsonConvertor(UserConnection userConnection, DataSource dataSource)
		{
			_userConnection = userConnection;
			if (dataSource == null) {
				throw new ArgumentNullException("dataSource");
			}
			_dataSource = dataSource;
			// One collection converter serves both column lists, since it keeps no state between
			// calls.
			_columnsConverter = new DataSourceStructureColumnCollectionJsonConverter();
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var structure = value as DataSourceStructure;
			if (structure == null) {
				return;
			}
			writer.WriteStartObject();
			if (!string.IsNullOrEmpty(structure.Name)) {
				writer.WritePropertyName("name");
				writer.WriteValue(structure.Name);
			}
			if (!string.IsNullOrEmpty(structure.PrimaryColumnName)) {
				writer.WritePropertyName("primaryColumnName");
				writer.WriteValue(structure.PrimaryColumnName);
			}
			if (!string.IsNullOrEmpty(structure.HierarchicalColumnName)) {
				writer.WritePropertyName("hierarchicalColumnName");
				writer.WriteValue(structure.HierarchicalColumnName);
			}
			if (!string.IsNullOrEmpty(structure.PrimaryDisplayColumnName)) {
				writer.WritePropertyName("primaryDisplayColumnName");
				writer.WriteValue(structure.PrimaryDisplayColumnName);
			}
			if (!string.IsNullOrEmpty(structure.PrimaryImageColumnName)) {
				writer.WritePropertyName("primaryImageColumnName");
				writer.WriteValue(structure.PrimaryImageColumnName);
			}
			writer.WritePropertyName("filters");
			var filtersConverter = new DataSourceFiltersJsonConverter(_userConnection, _dataSource);
			// The raw prefix and closing parenthesis surround whatever the filters converter
			// writes, giving "filters":new Norlelia.FiltersGroup(...).
			writer.WriteRaw("new Norlelia.FiltersGroup(");
			filtersConverter.WriteJson(writer, structure.Filters, serializer);
			writer.WriteRaw(")");
			writer.WritePropertyName("columns");
			// columns is always written, as [] when empty; quickViewColumns is left out when it
			// has no items.
			_columnsConverter.WriteJson(writer, structure.Columns, serializer);
			if (structure.QuickViewColumns.Count > 0) {
				writer.WritePropertyName("quickViewColumns");
				_columnsConverter.WriteJson(writer, structure.QuickViewColumns, serializer);
			}
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(DataSourceStructure).IsAssignableFrom(objectType);
		}
	}
}
