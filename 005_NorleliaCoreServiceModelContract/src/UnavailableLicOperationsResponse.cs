/*
 * Wraps an UnavailableLicOperationsInfo object under the key unavailableLicOperationsInfo.
 */
using System.Runtime.Serialization;
using Norlelia.Core.Licensing;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class UnavailableLicOperationsResponse : BaseResponse
	{
		[DataMember(Name = "unavailableLicOperationsInfo")]
		public UnavailableLicOperationsInfo UnavailableLicOperationsInfo { get; set; }
	}
}
