/*
 * Reads and writes a JSON array of filter objects as a Collection of Dictionary<string, object>.
 * ReadJson walks the array and hands each object to DeserializeDictionary, which turns the known
 * keys into enum, string, bool or typed array values. The types of the right-hand parameter values
 * come from the column that leftExpressionColumnPath names in the entity schema given to the
 * two-argument constructor, so reading them needs that connection and schema name. WriteJson
 * writes the dictionaries back, sending object arrays to WriteRightExpressionParameterValues so
 * Guid and DateTime items get their converters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.Entities;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Class: ComboBoxEditFilterJsonConverter

	/// <summary>
	/// Base JSON serialization class list filter <see cref="EntitySchemaQueryFilters" /> objects.
	/// </summary>
	public class ComboBoxEditFilterJsonConverter : ArrayJsonConverter
	{
		private readonly UserConnection _userConnection;
		private readonly string _schemaName;

		public ComboBoxEditFilterJsonConverter() { }
		public ComboBoxEditFilterJsonConverter(UserConnection userConnection, string schemaName) {
			_userConnection = userConnection;
			_schemaName = schemaName;
		}

		private Dictionary<string, object> DeserializeDictionary(JsonReader reader, JsonSerializer serializer) {
			string property = string.Empty;
			object item = null;
			var dictionaryItem = new Dictionary<string, object>();
			string leftExpressionColumnPath = string.Empty;
			string test = string.Empty;
			// Each pass reads a property name token, then the extra Read moves to its value. The
			// item variable is not reset between keys. Dictionary.Add throws if a key repeats
			// within one object.
			while (reader.Read() && reader.TokenType != JsonToken.EndObject) {
				property = reader.Value.ToString();
				reader.Read();
				test = property;
				switch (test) {
					case "aggregationType":
						item = (AggregationTypeStrict)Enum.Parse(typeof(AggregationTypeStrict),
							reader.Value.ToString());
						break;
					case "comparisonType":
						item = (FilterComparisonType)Enum.Parse(typeof(FilterComparisonType),
							reader.Value.ToString());
						break;
					case "leftExpressionColumnPath":
						// The path is kept so that a later rightExpressionParameterValues key in
						// the same object can type its values. If the values come first, the path
						// is still an empty string.
						item = leftExpressionColumnPath = reader.Value.ToString();
						break;
					case "useDisplayValue":
						item = (bool)reader.Value;
						break;
					case "rightExpressionParameterValues":
						item = DeserializeRightExpressionParameterValues(reader, serializer,
							leftExpressionColumnPath);
						break;
				}
				dictionaryItem.Add(property, item);
			}
			return dictionaryItem;
		}

		private object[] DeserializeRightExpressionParameterValues(JsonReader reader, JsonSerializer serializer,
			string leftExpressionColumnPath) {
			var collectionItems = new List<object>();
			var entitySchemaManager = _userConnection.GetSchemaManager("EntitySchemaManager") as EntitySchemaManager;
			EntitySchema entitySchema = entitySchemaManager.GetInstanceByName(_schemaName);
			// The placeholder "[PrimaryDisplayColumnName]" is swapped for the schema's real
			// primary display column name before the column lookup.
			if (string.CompareOrdinal(leftExpressionColumnPath, "[PrimaryDisplayColumnName]") == 0) {
				leftExpressionColumnPath = entitySchema.GetPrimaryDisplayColumnName();
			}
			EntitySchemaColumn leftExpressionColumnSchem = entitySchema.GetSchemaColumnByPath(leftExpressionColumnPath);
			Type dataType = leftExpressionColumnSchem.DataValueType.ValueType;
			JsonConverter[] paramConverters = {new GuidJsonConverter(), new DateTimeJsonConverter()};
			string decimalSeparator = string.Empty;
			// Only Decimal takes the culture-aware numeric path. Every other type is read as a
			// JSON string, using the Guid and DateTime converters.
			bool isNumericType = dataType == typeof(Decimal);
			while (reader.Read() && reader.TokenType != JsonToken.EndArray) {
				if (leftExpressionColumnSchem != null) {
					if (isNumericType) {
						// A dot in the incoming text is replaced by the current culture's
						// separator. For example, "12.5" becomes "12,5" under a culture that uses
						// a comma, before ValueAsType parses it.
						decimalSeparator = 
							GeneralResourceStorage.CurrentCulture.NumberFormat.NumberDecimalSeparator;  
					}
					string value = reader.Value.ToString();
					// JsonConvert.ToString turns abc into the quoted JSON string "abc", so
					// DeserializeObject sees a string token and converts it to dataType.
					var strValue = JsonConvert.ToString(value);
					object result = (!isNumericType)
						? JsonConvert.DeserializeObject(strValue, dataType, paramConverters)
						: DataTypeUtilities.ValueAsType(value.Replace(".", decimalSeparator), dataType);
					collectionItems.Add(result);
				}
			}
			return collectionItems.ToArray();
		}

		private void WriteRightExpressionParameterValues(JsonWriter writer, object[] parameterValues,
				JsonSerializer serializer) {
			// Writing uses CtorDateTimeJsonConverter, while reading uses DateTimeJsonConverter.
			JsonConverter[] paramConverters = { new GuidJsonConverter(), new CtorDateTimeJsonConverter() };
			writer.WriteStartArray();
			foreach (object parameterValue in parameterValues) {
				Type type = parameterValue.GetType();
				// DateTime values go through JsonConvert with the converters. Guid values go
				// through Json.Serialize with GuidJsonConverter, and any other type goes through
				// it with no converter. Each result is emitted as raw JSON.
				string result = (type == typeof(DateTime))
					? JsonConvert.SerializeObject(parameterValue, paramConverters)
					: Norlelia.Common.Json.Json.Serialize(parameterValue,
						(type == typeof(Guid)) ? new GuidJsonConverter() : null);
				writer.WriteRawValue(result);
			}
			writer.WriteEndArray();
		}

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(Collection<Dictionary<string, object>>).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// The reader is expected to sit on the array start. Each Read lands on an object start,
		/// and DeserializeDictionary consumes the object up to its end.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			var collection = new Collection<Dictionary<string, object>>();
			while (reader.Read() && reader.TokenType != JsonToken.EndArray) {
				Dictionary<string, object> item = DeserializeDictionary(reader, serializer);
				collection.Add(item);
			}
			return collection;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			if (value == null) {
				return;
			}
			var items = (Collection<Dictionary<string,object>>)value;
			writer.WriteStartArray();
			foreach (Dictionary<string, object> item in items) {
				writer.WriteStartObject();
				foreach (KeyValuePair<string, object> pair in item) {
					writer.WritePropertyName(pair.Key);
					// Only object[] values, the form in which parameter values are read, get the
					// typed array writer. Everything else goes through the plain WriteValue.
					if (pair.Value is object[]) {
						WriteRightExpressionParameterValues(writer, (object[]) pair.Value, serializer);
					}
					else {
						writer.WriteValue(pair.Value);
					}
				}
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}

		#endregion
	}

	#endregion
}
