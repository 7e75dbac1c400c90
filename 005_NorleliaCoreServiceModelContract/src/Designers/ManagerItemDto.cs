/*
 * Meta item with a display caption sent as one plain string rather than per culture.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ManagerItemDto: MetaItemDto
	{

		#region Properties: Public

		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		#endregion
	}
}
