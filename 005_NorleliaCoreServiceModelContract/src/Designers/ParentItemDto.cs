/*
 * Meta item with an extra title string; it is the element type of MetaItemGroupDto.Items.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ParentItemDto: MetaItemDto
	{
		#region Properties: Public

		[DataMember(Name = "title")]
		public string Title {get; set;}

		#endregion
	}
}
