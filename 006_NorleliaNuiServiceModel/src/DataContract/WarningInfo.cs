/*
 * Holds a single warning message, serialized as message.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[DataContract]
	public class WarningInfo
	{
		[DataMember(Name = "message")]
		public string Message { get; set; }
	}
}
