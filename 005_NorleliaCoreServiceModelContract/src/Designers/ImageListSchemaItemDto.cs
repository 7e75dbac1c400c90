/*
 * Image list entry: the MetaItemDto identity plus a caption in several cultures, an image held as
 * a string, and a changed flag.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class ImageListSchemaItemDto: MetaItemDto 
	{
		#region Properties: Public 

		[DataMember(Name = "caption")]
		public List<LocalizableStringDto> Caption {get; set;}
		[DataMember(Name = "image")]
		public string Image {get; set;}
		[DataMember(Name = "isChanged")]
		public bool IsChanged {get; set;}

		#endregion
	}

}
