/*
 * Pairs image content, held as a string under the key "content", with a MetaItemDto that describes
 * the file.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ProcessSchemaImageItemDto
	{
		#region Properties: Public

		[DataMember(Name = "content")]
		public string ImageContent {get; set;}

		[DataMember(Name = "file")]
		public MetaItemDto File {get; set;}

		#endregion
	}
}
