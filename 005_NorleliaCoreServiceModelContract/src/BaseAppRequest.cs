/*
 * Request base carrying the target application's Guid under the key appId.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class BaseAppRequest
	{
		[DataMember(Name = "appId")]
		public Guid AppId { get; set; }
	}
}
