/*
 * Meta item for a message whose mode and direction travel as plain integers, not enums.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	[DataContract]
	public class MessageDto: MetaItemDto
	{

		#region Properties: Public

		[DataMember(Name = "mode")]
		public int Mode { get; set; }

		[DataMember(Name = "direction")]
		public int Direction { get; set; }

		#endregion
	}
}
