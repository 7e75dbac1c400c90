/*
 * Response for executing a process element. It exposes raw execution data JSON and the property
 * path where callers find that data.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract]
	public class ExecuteProcessElementResponse : BaseResponse, IProcessResponseWithProcessExecutionData
	{
		#region Properties: Public

		/// <summary>
		/// Execution data of the process element.
		/// </summary>
		[DataMember(Name = "executionData")]
		public JsonRaw ProcessExecutionData { get; set; }

		/// <summary>
		/// This property is not serialized; it names the JSON property that holds
		/// ProcessExecutionData and matches that property's DataMember name.
		/// </summary>
		[IgnoreDataMember]
		public string ExecutionDataPath => "executionData";

		#endregion
	}
}
