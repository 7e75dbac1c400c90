/*
 * Response contract that lists timer event information as a sequence of TimerEventInfo under
 * "timerEventsInfo".
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core.Process;

	[DataContract]
	public class TimerEventsInfoResponse : BaseResponse
	{
		#region Properties: Public

		[DataMember(Name = "timerEventsInfo")]
		public IEnumerable<TimerEventInfo> TimerEventsInfo {get; set;}

		#endregion
	}
}
