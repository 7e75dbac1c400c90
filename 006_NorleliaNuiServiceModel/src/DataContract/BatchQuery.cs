/*
 * Request contract that bundles several queries for one call. JSON reading and writing go through
 * BatchQueryJsonConverter rather than the default member mapping, and the
 * includeProcessExecutionData and continueIfError flags travel with the list.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Norlelia.Nui.ServiceModel.DataContract.JsonConverters;

	[DataContract]
	[JsonConverter(typeof(BatchQueryJsonConverter))]
	public class BatchQuery : IQueryProcessExecutionData
	{
		#region Properties: Public

		[DataMember(Name ="items")]
		public List<BaseQuery> Queries { get; set; }

		#endregion

		#region Properties: Public

		[DataMember(Name = "includeProcessExecutionData")]
		public bool IncludeProcessExecutionData { get; set; }

		#endregion

		[DataMember(Name = "continueIfError")]
		public bool ContinueIfError { get; set; }
	}
}
