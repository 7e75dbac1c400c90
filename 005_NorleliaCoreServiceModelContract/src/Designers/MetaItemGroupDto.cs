/*
 * Named group of parent items, serialized as a "group" string and an "items" array.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	[DataContract]
	public class MetaItemGroupDto
	{
		#region Properties: Public

		[DataMember(Name = "group")]
		public string Group {get; set;}
		[DataMember(Name = "items")]
		public ParentItemDto[] Items {get; set;}

		#endregion
	}
}
