/*
 * Response that carries a name string and a Guid, serialized under the keys name and uId.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class AppPackageResponse : BaseResponse
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "uId")]
		public Guid UId { get; set; }
	}
}
