namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Unlike the other run replies, this does not derive from BaseResponse, so it carries no
	/// BaseResponse members.
	/// </summary>
	[DataContract]
	public class CompleteExecutingResponse : IProcessResponseWithProcessExecutionData
	{
		#region Properties: Public

		/// <summary>
		/// Number of user tasks waiting for execution.
		/// </summary>
		[DataMember(Name = "waitingUserTaskCount")]
		public int WaitingUserTaskCount { get; set; }

		/// <summary>
		/// Data of testing execution.
		/// </summary>
		[DataMember(Name = "executionData")]
		public JsonRaw ProcessExecutionData { get; set; }

		/// <summary>
		/// Must match the "executionData" member name above.
		/// </summary>
		[IgnoreDataMember]
		public string ExecutionDataPath => "executionData";

		#endregion
	}
}
