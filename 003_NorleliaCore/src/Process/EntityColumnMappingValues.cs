/*
 * Splits a mapping collection into column values ready to use and entity-mapped paths still to
 * fetch, both keyed by column meta path. The second constructor resolves each item's schema column
 * to build the field name passed to the value callback.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Core.Entities;

	public class EntityColumnMappingValues
	{
		public EntityColumnMappingValues(Dictionary<string, object> values, Dictionary<string, string> fetchMetaPathes) {
			Values = values;
			FetchMetaPathes = fetchMetaPathes;
		}

		public EntityColumnMappingValues(UserConnection userConnection, Guid packageUId, EntityColumnMappingCollection mappingCollection, 
			string parameterName, Func<string, object> getColumnValueFunc) {
			Values = new Dictionary<string, object>();
			FetchMetaPathes = new Dictionary<string, string>();
			// Both dictionaries use Add, so a meta path repeated in the collection throws; sources
			// not listed in the switch are skipped.
			foreach (var item in mappingCollection) {
				EntitySchemaColumn column = item.GetSchemaColumnByMetaPath(userConnection, packageUId);
				string columnName = GenerateEntityColumnMappingFieldName(parameterName, column.Name);
				string columnMetaPath = item.ColumnMetaPath;
				string value = item.Value.Value;
				switch (item.Value.Source) {
					case ProcessSchemaParameterValueSource.ConstValue:
						Values.Add(columnMetaPath, value);
						break;
					case ProcessSchemaParameterValueSource.Mapping:
					case ProcessSchemaParameterValueSource.Script:
					case ProcessSchemaParameterValueSource.SystemValue:
					case ProcessSchemaParameterValueSource.SystemSetting:
					case ProcessSchemaParameterValueSource.SamplingEntityMapping:
						// The callback receives "_", the lower-camel-cased parameter name, "_",
						// then the resolved column's name.
						object columnValue = getColumnValueFunc.Invoke(columnName);
						Values.Add(columnMetaPath, columnValue);
						break;
					case ProcessSchemaParameterValueSource.EntityMapping:
						// The item's value string is kept unresolved, as the path to fetch later.
						FetchMetaPathes.Add(columnMetaPath, value);
						break;
				}
			}
		}

		public Dictionary<string, object> Values { get; private set; }

		public Dictionary<string, string> FetchMetaPathes { get; private set; }

		private string GenerateEntityColumnMappingFieldName(string parameterName, string columnName) {
			return "_" + parameterName.ToLowerCamelCase() + "_" + columnName;
		}
	}
}
