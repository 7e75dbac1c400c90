namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core.Process;

	/// <summary>
	/// Returns the status of the requested element as a ProcessStatus value.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProcessElementStatusResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Represents the status of the BPMN sub process.
		/// </summary>
		[DataMember(Name = "status")]
		public ProcessStatus Status {get; set;}

		#endregion
	}
}
