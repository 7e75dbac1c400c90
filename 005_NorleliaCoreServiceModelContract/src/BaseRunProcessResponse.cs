namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core;
	using System.Runtime.Serialization;

	/// <summary>
	/// Base response for run process.
	/// </summary>
	[Serializable]
	[DataContract]
	public class BaseRunProcessResponse : BaseResponse, IProcessResponseWithProcessExecutionData
	{
		#region Properties: Public

		/// <summary>
		/// Execution data after start process. Property <see cref="BaseProcessRequest.IncludeProcessExecutionData"/> must be true.
		/// </summary>
		[DataMember(Name = "executionData")]
		public JsonRaw ProcessExecutionData { get; set; }

		/// <summary>
		/// Name of the JSON member holding execution data; kept out of the contract and must match
		/// the "executionData" member name above.
		/// </summary>
		[IgnoreDataMember]
		public string ExecutionDataPath => "executionData";

		#endregion
	}
}
