/*
 * Result contract for a batch call: an overall status, a hasErrors flag, raw process execution
 * data, and the query results as a list of object, so each entry can be a different response type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Nui.ServiceModel.DataContract.JsonConverters;
	using Norlelia.Core.ServiceModelContract;
	using Newtonsoft.Json;

	[DataContract]
	public class BatchResponse : IResponseWithProcessExecutionData
	{
		[DataMember(Name = "responseStatus")]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Name = "queryResults")]
		public List<object> QueryResults { get; set; }

		[DataMember(Name = "processExecutionData")]
		public JsonRaw ProcessExecutionData { get; set; }

		[DataMember(Name = "hasErrors")]
		public bool HasErrors { get; set; }
	}
}
