/*
 * Response contract that reports the number of running processes as the integer "count", next to
 * the BaseResponse members.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract]
	public class GetRunningProcessCountResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Count of running processes.
		/// </summary>
		[DataMember(Name = "count")]
		public int Count {get; set;}

		#endregion
	}
}
