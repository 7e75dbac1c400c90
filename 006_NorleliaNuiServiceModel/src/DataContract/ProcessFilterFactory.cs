/*
 * Deserializes filter JSON and replaces parameter placeholders in it with values taken from a
 * running process, changing the filters in place. InitializeFilters walks the tree recursively
 * through each filter's Items, SubFilters and left-expression SubFilters. Each right-hand
 * parameter expression is resolved in one of two ways. A value whose text contains "ColumnValue"
 * is treated as a main-record column reference located by GUID matches. A Mapping-typed parameter
 * is instead resolved as a process meta path. Each resolved parameter gets its new value and is
 * flagged ShouldSkipConvertion.
 */
namespace Norlelia.Nui.ServiceModel.DataContract {

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Text.RegularExpressions;
	using System.Web;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.DcmProcess;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel;
	using Norlelia.Nui.ServiceModel.Extensions;

	internal class ProcessFilterFactory : IProcessFilterFactory {

		#region Fields: Private

		/// <summary>
		/// Presence of this text anywhere in the input selects the wrapper format in Deserialize.
		/// </summary>
		private const string DataSourceFiltersPropertyName = "dataSourceFilters";

		#endregion

		#region Methods: Private

		/// <summary>
		/// parameter.Value must be JSON for a ProcessSchemaParameterValue; its Value is
		/// HTML-decoded, used as a meta path to read from the process, and the result replaces the
		/// parameter value.
		/// </summary>
		private static void InitializeProcessParameterValue(Process process, Parameter parameter) {
			ProcessSchemaParameterValue value =
				JsonConvert.DeserializeObject<ProcessSchemaParameterValue>(parameter.Value.ToString());
			// A null deserialization result, for example from the JSON text null, is rejected as
			// invalid data instead of failing later.
			if (value == null) {
				throw new InvalidDataException(new LocalizableString("Norlelia.Core",
					"ProcessSchemaParameter.Exception.InvalidParameterValue"));
			}
			// Decodes HTML entities in the stored path before lookup, so "&amp;" becomes "&".
			string parameterValue = HttpUtility.HtmlDecode(value.Value);
			object parameterPropertyValue = process.GetParameterValueByMetaPath(parameterValue);
			parameter.Value = parameterPropertyValue;
			parameter.ShouldSkipConvertion = true;
		}

		private static bool GetIsProcessParameterMapping(Parameter parameter) {
			return parameter.DataValueType == DataValueType.Mapping;
		}

		private static bool GetIsMainRecordMapping(object parameterValue) {
			// Plain substring test on the value's text, so any value whose string form contains
			// ColumnValue takes the main-record branch.
			return parameterValue.ToString().Contains("ColumnValue");
		}

		private void InitializeFilterItems(Dictionary<string, Filter> filterItems, Process process) {
			if (filterItems == null) {
				return;
			}
			// Each filter is handled depth-first: its right-side expressions first, then nested
			// Items, then SubFilters, then left-expression SubFilters; null entries are skipped.
			foreach (KeyValuePair<string, Filter> key in filterItems) {
                Filter filter = key.Value;
				if (filter == null) {
					continue;
				}
				var expression = filter.RightExpression;
				if (expression != null) {
					InitializeFilterRightExpression(process, expression);
				}
				var rightExpressions = filter.RightExpressions;
				if (rightExpressions != null) {
					InitializeFilterRightExpressions(process, rightExpressions);
				}
				InitializeFilterItems(filter.Items, process);
				InitializeFilters(filter.SubFilters, process);
				var leftExpression = filter.LeftExpression;
				if (leftExpression != null) {
					InitializeFilters(leftExpression.SubFilters, process);
				}
			}
		}

		private void InitializeFilterRightExpressions(Process process, BaseExpression[] rightExpressions) {
			foreach (BaseExpression expression in rightExpressions) {
				if (expression != null) {
					InitializeFilterRightExpression(process, expression);
				}
			}
		}

		private void InitializeFilterRightExpression(Process processActivityOwner, BaseExpression rightExpression) {
			// Only Parameter expressions carry placeholders; column or other expression types are
			// left as they are.
			if (rightExpression.ExpressionType != EntitySchemaQueryExpressionType.Parameter) {
				return;
			}
            Parameter parameter = rightExpression.Parameter;
			if (parameter.Value == null) {
				return;
			}
			// The main-record check runs first, so a Mapping parameter whose text contains
			// ColumnValue never reaches the meta-path branch.
			if (GetIsMainRecordMapping(parameter.Value)) {
				InitializeMainRecordParameterValue(processActivityOwner, parameter);
				return;
			}
			if (GetIsProcessParameterMapping(parameter)) {
				InitializeProcessParameterValue(processActivityOwner, parameter);
			}
		}

		/// <summary>
		/// The pattern is unanchored and accepts only lowercase letters and digits. The first
		/// GUID-shaped match is the entity schema UId, and the remaining matches joined with dots
		/// form the column path. For example, matches A, B and C give schema A and path "B.C". With
		/// no match, the parameter is left unchanged.
		/// </summary>
		private void InitializeMainRecordParameterValue(Process processActivityOwner, Parameter parameter) {
			string pattern1 = "[a-z0-9]{8}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{12}";
			MatchCollection matchResults1 = Regex.Matches(parameter.Value.ToString(), pattern1);
			if (matchResults1.Count <= 0) {
				return;
			}
			string entitySchemaUId = matchResults1[0].ToString();
			string columnPath = string.Join(".", matchResults1.Cast<Match>().Skip(1));
			object columnValue = GetEntityColumnValue(processActivityOwner, entitySchemaUId, columnPath);
			parameter.Value = columnValue;
			parameter.ShouldSkipConvertion = true;
		}

		/// <summary>
		/// The process must be a ProcessActivity whose Schema is a DcmSchema, otherwise the casts
		/// throw InvalidCastException. The start signal's record id map path and the column path
		/// then go to the value provider.
		/// </summary>
		private object GetEntityColumnValue(Process process, string entitySchemaUId, string columnPath) {
			var mapPath = GeneratorUtilities.GetStartSignalRecordIdMapPath(
				(DcmSchema)(object)((ProcessActivity)process).Schema);
			return process.ValueProvider.GetEntityColumnValue(new Guid(entitySchemaUId), mapPath, columnPath);
		}

		#endregion

		#region Methods: Internal

		internal void InitializeFilters(Filters filters, Process process) {
			if (filters == null) {
				return;
			}
			InitializeFilterItems(filters.Items, process);
		}

		/// <summary>
		/// Any input containing the text dataSourceFilters, even inside a value, is treated as the
		/// wrapper format.
		/// </summary>
		internal Filters Deserialize(string serializedFilters) {
			if (IsDataSourceFilters(serializedFilters)) {
				return DeserializeDataSourceFilters(serializedFilters);
			}
			return DeserializeProcessDataContractFilters(serializedFilters);
		}

		/// <summary>
		/// Nested Items are visited before the filter's own key is added, so child UIds precede
		/// their parent's. A filter Key that is not GUID text throws FormatException.
		/// </summary>
		internal void FillColumnUIds(IList<Guid> columnUIds, Dictionary<string, Filter> filterItems) {
			if (filterItems == null) {
				return;
			}
			foreach (KeyValuePair<string, Filter> key in filterItems) {
                Filter filter = key.Value;
				if (filter == null) {
					continue;
				}
				FillColumnUIds(columnUIds, filter.Items);
                BaseExpression leftExpression = filter.LeftExpression;
                if (leftExpression != null && leftExpression.ExpressionType == EntitySchemaQueryExpressionType.SchemaColumn) {
					columnUIds.Add(new Guid(filter.Key));
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Null or empty input gives an empty Filters object rather than null.
		/// </summary>
		public Filters Create(Process process, string serializedFilters) {
			if (string.IsNullOrEmpty(serializedFilters)) {
				return new Filters();
			}
			Filters filters = Deserialize(serializedFilters);
			InitializeFilters(filters, process);
			return filters;
		}

		#endregion

		#region Methods: private

		private bool IsDataSourceFilters(string serializedFilters) {
			return serializedFilters.Contains(DataSourceFiltersPropertyName);
		}

		private Filters DeserializeDataSourceFilters(string serializedFilters) {
			// The wrapper must be a flat object with string values; if the substring matched but
			// the key is absent, the indexer throws KeyNotFoundException.
			var desarializedObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(serializedFilters);
			return JsonConvert.DeserializeObject<Filters>(desarializedObject[DataSourceFiltersPropertyName]);
		}

		private Filters DeserializeProcessDataContractFilters(string serializedFilters) {
			return JsonConvert.DeserializeObject<Filters>(serializedFilters);
		}

		#endregion
	}
}
