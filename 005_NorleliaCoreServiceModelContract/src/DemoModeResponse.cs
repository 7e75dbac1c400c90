/*
 * Reports demo mode as the boolean isDemoMode.
 */
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class DemoModeResponse : BaseResponse
	{
		[DataMember(Name = "isDemoMode")]
		public bool IsDemoMode { get; set; }
	}
}
