/*
 * Converts data source filters and filter groups between their object form and JSON, in both
 * directions. Reading loads the token into a JObject and builds the tree recursively through
 * ReadGroup, ReadFilter and ReadExpression; writing emits the same shape through WriteGroup,
 * WriteFilter and WriteExpression. An object is taken to be a group exactly when it has an "items"
 * key, which is why the writer always emits that key for groups. Each filter that is read gets
 * RootSchema as its schema: the schema passed in, or else the data source's schema.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	#region Class: DataSourceFiltersJsonConverter

	/// <summary>
	/// Reads and writes the filters of a data source as the client holds them. A group is an
	/// object with "items"; a filter is an object with "comparisonType" and its expressions.
	/// Column paths of the filters start from the schema of the data source (or the schema given).
	/// </summary>
	public class DataSourceFiltersJsonConverter : NorleliaJsonConverter
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;
		/// <summary>
		/// Each constructor sets only one of _dataSource and _rootSchema; RootSchema prefers the
		/// explicit schema.
		/// </summary>
		private readonly DataSource _dataSource;
		private readonly EntitySchema _rootSchema;

		#endregion

		#region Constructors: Public

		public DataSourceFiltersJsonConverter(UserConnection userConnection, DataSource dataSource) {
			_userConnection = userConnection;
			_dataSource = dataSource;
		}

		public DataSourceFiltersJsonConverter(UserConnection userConnection, EntitySchema rootSchema) {
			_userConnection = userConnection;
			_rootSchema = rootSchema;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether reading filters leaves the data source's list of
		/// changed filter items alone (the caller sends the changes itself).
		/// </summary>
		public bool PreventRegisteringClientScript { get; set; }

		/// <summary>
		/// Gets the schema the column paths of the filters start from.
		/// </summary>
		public EntitySchema RootSchema {
			get {
				// This is read on each access rather than stored, so a filter built later uses the
				// data source's schema at that moment. It is null when neither is set.
				return _rootSchema ?? _dataSource?.Schema;
			}
		}

		#endregion

		#region Methods: Private

		private static Guid ReadGuid(JObject json, string name) {
			string value = (string)json[name];
			// A missing or empty uId gets a fresh Guid, so reading the same JSON twice gives
			// different ids; a malformed string makes the Guid constructor throw.
			return string.IsNullOrEmpty(value) ? Guid.NewGuid() : new Guid(value);
		}

		private static T ReadEnum<T>(JObject json, string name, T defValue) where T : struct {
			JToken token = json[name];
			if (token == null || token.Type == JTokenType.Null) {
				return defValue;
			}
			// Accepts either a number or a name matched without regard to case, so "equal" and
			// "Equal" both give FilterComparisonType.Equal. A missing or null token gives the
			// default.
			if (token.Type == JTokenType.Integer) {
				return (T)Enum.ToObject(typeof(T), (int)token);
			}
			return (T)Enum.Parse(typeof(T), (string)token, true);
		}

		private static bool ReadBool(JObject json, string name, bool defValue) {
			JToken token = json[name];
			// Missing and null both fall back to the default, so isEnabled is true when absent.
			return token == null || token.Type == JTokenType.Null ? defValue : (bool)token;
		}

		private static object ToValue(JToken token) {
			if (token == null || token.Type == JTokenType.Null) {
				return null;
			}
			// Returns the primitive value Json.NET parsed, such as a long for an integer or a
			// string for text.
			return ((JValue)token).Value;
		}

		private DataSourceFilterExpression ReadExpression(JToken token) {
			var json = token as JObject;
			if (json == null) {
				return null;
			}
			// A missing expression type becomes None, and a missing columnPath or caption becomes
			// an empty string rather than null.
			var expression = new DataSourceFilterExpression(ReadEnum(json, "type", DataSourceFilterExpressionType.None)) {
				TargetColumnPath = (string)json["columnPath"] ?? string.Empty,
				Caption = (string)json["caption"] ?? string.Empty,
				AggregationType = ReadEnum(json, "aggregationType", AggregationTypeStrict.None),
				Function = ReadEnum(json, "function", DataSourceFilterFunction.None)
			};
			var parameters = json["parameters"] as JArray;
			if (parameters != null) {
				foreach (JToken parameter in parameters) {
					// Parameters are normally objects with value and displayValue. A bare value is
					// also accepted and gets an empty display value, so [5] reads as value 5 with
					// display "".
					var parameterJson = parameter as JObject;
					if (parameterJson != null) {
						expression.Parameters.Add(new DataSourceFilterExpressionParameterValue(
							(string)parameterJson["displayValue"] ?? string.Empty, ToValue(parameterJson["value"])));
					} else {
						expression.Parameters.Add(new DataSourceFilterExpressionParameterValue(string.Empty,
							ToValue(parameter)));
					}
				}
			}
			var functionParameters = json["functionParameters"] as JObject;
			if (functionParameters != null) {
				foreach (JProperty property in functionParameters.Properties()) {
					expression.FunctionParameters[property.Name] = ToValue(property.Value);
				}
			}
			return expression;
		}

		private DataSourceFilter ReadFilter(JObject json) {
			// The filter is bound to RootSchema when it is built, and the comparison defaults to
			// Equal.
			var filter = new DataSourceFilter(RootSchema, ReadEnum(json, "comparisonType", FilterComparisonType.Equal)) {
				UId = ReadGuid(json, "uId"),
				Name = (string)json["name"],
				IsEnabled = ReadBool(json, "isEnabled", true),
				UseDisplayValue = ReadBool(json, "useDisplayValue", false),
				TrimDateTimeParameterToDate = ReadBool(json, "trimDateTimeParameterToDate", false),
				LeftExpression = ReadExpression(json["leftExpression"]),
				RightExpression = ReadExpression(json["rightExpression"])
			};
			// A nested group under subFilters is read with the same group reader, so nesting may
			// go to any depth.
			var subFilters = json["subFilters"] as JObject;
			if (subFilters != null) {
				filter.SubFilters = ReadGroup(subFilters);
			}
			return filter;
		}

		private DataSourceFilterCollection ReadGroup(JObject json) {
			var group = new DataSourceFilterCollection {
				UId = ReadGuid(json, "uId"),
				Name = (string)json["name"],
				IsEnabled = ReadBool(json, "isEnabled", true),
				IsNot = ReadBool(json, "isNot", false),
				LogicalOperation = ReadEnum(json, "logicalOperation", LogicalOperationStrict.And)
			};
			var items = json["items"] as JArray;
			if (items != null) {
				foreach (JObject item in items) {
					// Any object with an items key is read as a group, even when the array is
					// empty; all other objects are read as filters.
					if (item["items"] != null) {
						group.Add(ReadGroup(item));
					} else {
						group.Add(ReadFilter(item));
					}
				}
			}
			return group;
		}

		private static void WriteExpression(JsonWriter writer, string name, DataSourceFilterExpression expression) {
			// A null expression writes no property at all, and reading a missing property gives
			// null back.
			if (expression == null) {
				return;
			}
			writer.WritePropertyName(name);
			writer.WriteStartObject();
			writer.WritePropertyName("type");
			writer.WriteValue(expression.Type.ToString());
			writer.WritePropertyName("columnPath");
			writer.WriteValue(expression.TargetColumnPath);
			writer.WritePropertyName("caption");
			writer.WriteValue(expression.Caption);
			// None values are left out, and the reader's defaults restore them to None.
			if (expression.AggregationType != AggregationTypeStrict.None) {
				writer.WritePropertyName("aggregationType");
				writer.WriteValue(expression.AggregationType.ToString());
			}
			if (expression.Function != DataSourceFilterFunction.None) {
				writer.WritePropertyName("function");
				writer.WriteValue(expression.Function.ToString());
				// Function parameters are written only together with a function. Enum values are
				// written by name, so they read back as strings.
				writer.WritePropertyName("functionParameters");
				writer.WriteStartObject();
				foreach (KeyValuePair<string, object> parameter in expression.FunctionParameters) {
					writer.WritePropertyName(parameter.Key);
					writer.WriteValue(parameter.Value is Enum ? parameter.Value.ToString() : parameter.Value);
				}
				writer.WriteEndObject();
			}
			if (expression.Parameters.Count > 0) {
				writer.WritePropertyName("parameters");
				writer.WriteStartArray();
				foreach (DataSourceFilterExpressionParameterValue parameter in expression.Parameters) {
					writer.WriteStartObject();
					writer.WritePropertyName("value");
					writer.WriteValue(parameter.Value);
					writer.WritePropertyName("displayValue");
					writer.WriteValue(parameter.DisplayValue);
					writer.WriteEndObject();
				}
				writer.WriteEndArray();
			}
			writer.WriteEndObject();
		}

		private static void WriteFilter(JsonWriter writer, DataSourceFilter filter) {
			writer.WriteStartObject();
			writer.WritePropertyName("uId");
			// The uId is always written, so reading keeps the filter's identity instead of
			// creating a new one.
			writer.WriteValue(filter.UId.ToString());
			writer.WritePropertyName("name");
			writer.WriteValue(filter.Name);
			writer.WritePropertyName("isEnabled");
			writer.WriteValue(filter.IsEnabled);
			writer.WritePropertyName("comparisonType");
			writer.WriteValue(filter.ComparisonType.ToString());
			writer.WritePropertyName("useDisplayValue");
			writer.WriteValue(filter.UseDisplayValue);
			writer.WritePropertyName("trimDateTimeParameterToDate");
			writer.WriteValue(filter.TrimDateTimeParameterToDate);
			WriteExpression(writer, "leftExpression", filter.LeftExpression);
			WriteExpression(writer, "rightExpression", filter.RightExpression);
			if (filter.SubFilters != null) {
				writer.WritePropertyName("subFilters");
				WriteGroup(writer, filter.SubFilters);
			}
			writer.WriteEndObject();
		}

		private static void WriteGroup(JsonWriter writer, DataSourceFilterCollection group) {
			writer.WriteStartObject();
			writer.WritePropertyName("uId");
			writer.WriteValue(group.UId.ToString());
			writer.WritePropertyName("name");
			writer.WriteValue(group.Name);
			writer.WritePropertyName("isEnabled");
			writer.WriteValue(group.IsEnabled);
			writer.WritePropertyName("isNot");
			writer.WriteValue(group.IsNot);
			writer.WritePropertyName("logicalOperation");
			writer.WriteValue(group.LogicalOperation.ToString());
			// The items array is written even when empty, because the reader recognises groups
			// only by this key.
			writer.WritePropertyName("items");
			writer.WriteStartArray();
			foreach (IDataSourceFilterItem item in group) {
				var filter = item as DataSourceFilter;
				if (filter != null) {
					WriteFilter(writer, filter);
				} else {
					// Items that are not filters are written as groups.
					WriteGroup(writer, (DataSourceFilterCollection)item);
				}
			}
			writer.WriteEndArray();
			writer.WriteEndObject();
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			// Accepts any filter item type, both single filters and groups.
			return typeof(IDataSourceFilterItem).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// Reads a filter or a group. Reading a group as a filter fails, so the caller can try
		/// the group next.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Null) {
				return null;
			}
			JObject json = JObject.Load(reader);
			bool isGroup = json["items"] != null;
			// The requested type decides first: asking for a filter or a group rejects JSON of the
			// other shape. Any other requested type lets the shape decide.
			if (typeof(DataSourceFilter).IsAssignableFrom(objectType)) {
				if (isGroup) {
					throw new JsonSerializationException("The JSON object is a group of filters, not a filter.");
				}
				return ReadFilter(json);
			}
			if (typeof(DataSourceFilterCollection).IsAssignableFrom(objectType) && !isGroup) {
				throw new JsonSerializationException("The JSON object is a filter, not a group of filters.");
			}
			return isGroup ? ReadGroup(json) : ReadFilter(json);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var filter = value as DataSourceFilter;
			if (filter != null) {
				WriteFilter(writer, filter);
				return;
			}
			var group = value as DataSourceFilterCollection;
			if (group != null) {
				WriteGroup(writer, group);
				return;
			}
			// Values that are neither a filter nor a group, including null, are written as JSON
			// null.
			writer.WriteNull();
		}

		#endregion
	}

	#endregion
}
