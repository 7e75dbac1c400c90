/*
 * Element execution data response that adds a RequiredType integer, serialized as "requiredType",
 * to the members of ProcessElementExecutionDataResponse.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract]
	public class DcmElementExecutionDataResponse : ProcessElementExecutionDataResponse
	{
		#region Properties: Public

		/// <summary>
		/// Type of DcmStage
		/// </summary>
		[DataMember(Name = "requiredType")]
		public int RequiredType {get; set;}

		#endregion
	}
}
