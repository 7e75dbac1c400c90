/*
 * Rebuilds a DataSourceRequest from the JSON object a client posts. Scalar members are read
 * directly, flat value maps go through ReadValues, each column's map goes into Columns and the
 * page direction is read by name. The nested filters object is handed to
 * DataSourceFiltersJsonConverter, tied to the data source given to the constructor. Writing emits
 * only the id and the primary column value.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Core.DB;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	#region Class: DataSourceRequestJsonConverter

	/// <summary>
	/// Reads the request the client object of a data source sends with its AJAX events.
	/// </summary>
	public class DataSourceRequestJsonConverter : NorleliaJsonConverter
	{
		#region Fields: Private

		private readonly DataSource _dataSource;

		#endregion

		#region Constructors: Public

		public DataSourceRequestJsonConverter(DataSource dataSource) {
			_dataSource = dataSource;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// An absent, null or empty property gives Guid.Empty; any other text must parse as a Guid,
		/// else the Guid constructor throws FormatException.
		/// </summary>
		private static Guid ReadGuid(JObject json, string name) {
			string value = (string)json[name];
			return string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value);
		}

		/// <summary>
		/// Keeps only primitive values: for {"a":1,"b":{"x":2}} the result is a→1 (a long, as
		/// Json.NET reads integers) and b→null; a token that is not an object gives an empty
		/// dictionary.
		/// </summary>
		private static Dictionary<string, object> ReadValues(JToken token) {
			var result = new Dictionary<string, object>();
			var json = token as JObject;
			if (json == null) {
				return result;
			}
			foreach (JProperty property in json.Properties()) {
				var value = property.Value as JValue;
				result[property.Name] = value?.Value;
			}
			return result;
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(DataSourceRequest).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Null) {
				return null;
			}
			JObject json = JObject.Load(reader);
			// A missing alreadyContainsRows reads as false; missing string members stay null.
			var request = new DataSourceRequest {
				Id = (string)json["id"],
				PrimaryColumnValue = ReadGuid(json, "primaryColumnValue"),
				HierarchicalColumnValue = ReadGuid(json, "hierarchicalColumnValue"),
				AlreadyContainsRows = json["alreadyContainsRows"] != null && (bool)json["alreadyContainsRows"],
				StructureContextId = (string)json["structureContextId"],
				SummaryColumnName = (string)json["summaryColumnName"],
				Values = ReadValues(json["values"]),
				ExpandedRowValues = ReadValues(json["expandedRowValues"])
			};
			string direction = (string)json["pageableDirection"];
			if (!string.IsNullOrEmpty(direction)) {
				// Names match regardless of case; a name that matches no member throws
				// ArgumentException.
				request.PageableDirection = (PageableSelectDirection)Enum.Parse(typeof(PageableSelectDirection),
					direction, true);
			}
			var columns = json["columns"] as JObject;
			if (columns != null) {
				foreach (JProperty column in columns.Properties()) {
					request.Columns[column.Name] = ReadValues(column.Value);
				}
			}
			var filters = json["filters"] as JObject;
			if (filters != null) {
				// A null data source passes a null connection here rather than failing.
				var filtersConverter = new DataSourceFiltersJsonConverter(_dataSource?.UserConnection, _dataSource) {
					PreventRegisteringClientScript = true
				};
				JsonReader filtersReader = filters.CreateReader();
				// CreateReader starts before the first token, so this Read moves it onto
				// StartObject, the position a converter's ReadJson expects when the serializer
				// calls it.
				filtersReader.Read();
				request.Filters = (DataSourceFilterCollection)filtersConverter.ReadJson(filtersReader,
					typeof(DataSourceFilterCollection), null, serializer);
			}
			return request;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var request = (DataSourceRequest)value;
			writer.WriteStartObject();
			writer.WritePropertyName("id");
			writer.WriteValue(request.Id);
			writer.WritePropertyName("primaryColumnValue");
			writer.WriteValue(request.PrimaryColumnValue.ToString());
			writer.WriteEndObject();
		}

		#endregion
	}

	#endregion
}
