/*
 * Design item that holds schema metadata in three string properties (raw metadata, a readable form
 * and a difference package) together with the workspace item type.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Представляет данные дизайнера данных метасхем.
	/// </summary>
	[DataContract]
	public class SchemaMetaDataDto : BaseDesignItemDto
	{
		#region Properties: Public

		[DataMember(Name = "schemaMetaData")]
		public string SchemaMetaData { get; set; }
		[DataMember(Name = "readableSchemaMetaData")]
		public string ReadableSchemaMetaData { get; set; }
		[DataMember(Name = "schemaMetaDataDifferencePackage")]
		public string SchemaMetaDataDifferencePackage { get; set; }
		[DataMember(Name = "schemaType")]
		public WorkspaceItemType SchemaType { get; set; }

		#endregion
	}
}
