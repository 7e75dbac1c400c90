/*
 * Returns add-on properties as a string array under the key addonProperties.
 */
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class UCTestAddonServiceResponse : BaseResponse
	{
		[DataMember(Name = "addonProperties")]
		public string[] AddonProperties { get; set; }
	}
}
