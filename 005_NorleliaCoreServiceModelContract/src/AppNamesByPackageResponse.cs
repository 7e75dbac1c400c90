/*
 * Carries application names as a string array under the key appNames, alongside the inherited
 * BaseResponse members.
 */
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class AppNamesByPackageResponse : BaseResponse
	{
		[DataMember(Name = "appNames")]
		public string[] AppNames { get; set; }
	}
}
