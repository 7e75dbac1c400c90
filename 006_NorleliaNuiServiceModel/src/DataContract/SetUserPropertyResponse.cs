/*
 * Reply to property writes: Success starts false and stays false unless set, and ErrorInfo holds
 * failure details.
 */
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract;


namespace Norlelia.Nui.ServiceModel.DataContract
{
    [DataContract]
	public class SetUserPropertyResponse
	{	
		public SetUserPropertyResponse() {
			Success = false;
		}
	 
		[DataMember(Name="success")]
		public bool Success { get; set; }

		[DataMember(Name="errorInfo")]
		public ErrorInfo ErrorInfo { get; set; }
	}
}
