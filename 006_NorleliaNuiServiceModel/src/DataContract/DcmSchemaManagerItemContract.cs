/*
 * Extends the schema manager item with stage column, entity schema, filter text and activity and
 * version flags.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// DCM schema manager item contract.
	/// </summary>
	[DataContract]
	public class DcmSchemaManagerItemContract : SchemaManagerItem
	{
		/// <summary>
		/// Identifies the column that holds the stage.
		/// </summary>
		[DataMember(Name = "stageColumnUId")]
		public Guid StageColumnUId { get; set; }

		[DataMember(Name = "entitySchemaUId")]
		public Guid EntitySchemaUId { get; set; }

		[DataMember(Name = "isActive")]
		public bool IsActive { get; set; }

		/// <summary>
		/// Filter definition carried as plain text.
		/// </summary>
		[DataMember(Name = "filters")]
		public string Filters { get; set; }
		
		/// <summary>
		/// Separate flag from IsActive.
		/// </summary>
		[DataMember(Name = "isActiveVersion")]
		public bool IsActiveVersion { get; set; }
		
		/// <summary>
		/// Identifier of the parent in the version chain.
		/// </summary>
		[DataMember(Name = "versionParentUId")]
		public Guid VersionParentUId { get; set; }
	}
}
