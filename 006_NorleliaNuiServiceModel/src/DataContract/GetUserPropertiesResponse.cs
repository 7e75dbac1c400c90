/*
 * Reply that carries user properties as name-to-value strings, a success flag and error details.
 * The constructor sets Success to false, so a reply counts as failed unless a handler sets it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using Core.ServiceModelContract;

	[DataContract]
	public class GetUserPropertiesResponse
	{	
		public GetUserPropertiesResponse() {
			Success = false;
		}

		[DataMember(Name="propertyCollection")]
		public Dictionary<string, string> PropertyCollection{ get; set; }

		[DataMember(Name="success")]
		public bool Success { get; set; }

		[DataMember(Name="errorInfo")]
		public ErrorInfo ErrorInfo { get; set; }
	}
}
