/*
 * Returns a dictionary from string keys to boolean license operation statuses, under
 * licOperationStatuses.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.Licensing;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class LicOperationStatusesResponse : BaseResponse
	{
		[DataMember(Name = "licOperationStatuses")]
		public IDictionary<string, bool> LicOperationStatuses { get; set; }
	}
}
