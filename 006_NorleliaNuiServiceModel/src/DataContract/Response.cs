/*
 * Local response bases: BaseResponse extends the core one with a status, query id, affected-row
 * count and a next-process-element flag; the second class adds raw process execution data.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Nui.ServiceModel.DataContract.JsonConverters;
	using Norlelia.Core.ServiceModelContract;
	using Newtonsoft.Json;

	#region BaseResponse

	[DataContract]
	public class BaseResponse : Core.ServiceModelContract.BaseResponse
	{
		/// <summary>
		/// RowsAffected starts at -1, which stands apart from any real count including 0, and
		/// Success starts false until set.
		/// </summary>
		public BaseResponse()
		{
			RowsAffected = -1;
			Success = false;
		}

		[DataMember(Name = "responseStatus")]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Name = "queryId")]
		public string QueryId { get; set; }

		[DataMember(Name = "rowsAffected")]
		public int RowsAffected { get; set; }

		[DataMember(Name = "nextPrcElReady")]
		public bool NextPrcElReady { get; set; }
	}

	#endregion

	#region BaseResponseWithProcessExecutionData

	[DataContract]
	public class BaseResponseWithProcessExecutionData : BaseResponse, IResponseWithProcessExecutionData
	{
		[DataMember(Name = "processExecutionData")]
		public JsonRaw ProcessExecutionData { get; set; }
	}

	#endregion
}
