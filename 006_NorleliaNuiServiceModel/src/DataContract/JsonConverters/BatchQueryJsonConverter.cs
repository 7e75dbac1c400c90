/*
 * Turns a JSON batch into a BatchQuery. The includeProcessExecutionData and continueIfError flags
 * default to false when absent, and each entry of the items array is deserialized as the .NET type
 * named in its __type property. Only types that derive from BaseQuery are accepted; any other type
 * is logged and dropped, so the batch can hold fewer queries than the JSON lists.
 */
namespace Norlelia.Nui.ServiceModel.DataContract.JsonConverters
{
	using System;
	using System.Collections.Generic;
	using Common;
	using global::Common.Logging;
	using Newtonsoft.Json;

	public class BatchQueryJsonConverter : JsonConverter
	{
		private readonly string _jsonQueryItemsPropertyName = "items";
		private readonly string _jsonTypePropertyName = "__type";
		private readonly string _jsonIncludeProcessExecutionDataPropertyName = "includeProcessExecutionData";
		private readonly string _jsonContinueIfErrorPropertyName = "continueIfError";
		private readonly string _resourceManagerName = "Norlelia.Nui.ServiceModel";
		private static readonly ILog _log = LogManager.GetLogger(typeof(BatchQueryJsonConverter));

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			throw new NotImplementedException();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer) {
			var data = Newtonsoft.Json.Linq.JObject.Load(reader);
			// The cast throws if items exists but is not an array; a missing items property gives
			// a batch with no queries.
			var itemsList = (Newtonsoft.Json.Linq.JArray)data[_jsonQueryItemsPropertyName];
			var queryData = new BatchQuery {
				Queries = new List<BaseQuery>(),
				IncludeProcessExecutionData = (bool)(data[_jsonIncludeProcessExecutionDataPropertyName] ?? false),
				ContinueIfError = (bool)(data[_jsonContinueIfErrorPropertyName] ?? false)
			};
			if (itemsList == null) {
				return queryData;
			}
			foreach (var queryDataItem in itemsList) {
				// Entries with no __type, or an empty one, are skipped without any warning.
				var queryDataType = (string)queryDataItem[_jsonTypePropertyName];
				if (!string.IsNullOrEmpty(queryDataType)) {
					var queryType = Type.GetType(queryDataType);
					// Type.GetType returns null for a name it cannot resolve, and BaseQuery itself
					// fails IsSubclassOf. Example: three items, one with no type and one with an
					// unknown type, give a single query.
					if ((queryType == null) || !queryType.IsSubclassOf(typeof(BaseQuery))) {
						var resourceManager = new LocalizableString(_resourceManagerName, "BatchQueryJsonConverter.UnsupportedSubqueryType");
						var unsupportedSubqueryMessage = string.Format((string)resourceManager, queryDataType);
						_log.Warn(unsupportedSubqueryMessage);
						continue;
					}
					dynamic query = serializer.Deserialize(queryDataItem.CreateReader(), queryType);
					if (query is BaseQuery) {
						queryData.Queries.Add(query);
					}
				}
			}
			return queryData;
		}

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(BatchQuery);
		}
	}
}
