/*
 * Reply for a single user property with its name and string value; Success starts false, and
 * ErrorInfo can carry failure details.
 */
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class GetUserPropertyResponse
	{	
		public GetUserPropertyResponse() {
			Success = false;
		}

		[DataMember(Name="name")]		
		public string Name { get; set; }	
     
		[DataMember(Name="value")]		
		public string Value { get; set; }

		[DataMember(Name="success")]
		public bool Success { get; set; }

		[DataMember(Name="errorInfo")]
		public ErrorInfo ErrorInfo { get; set; }
	}
}
