/*
 * Request contract for a schema and its package, with the workspace item type and a user-level
 * flag sent as "userLevelSchema".
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class RequestSchemaMetaData
	{
		#region Properties: Public

		[DataMember(Name = "packageUId")]
		public Guid PackageUId {
			get; set;
		}

		[DataMember(Name = "schemaUId")]
		public Guid SchemaUId {
			get; set;
		}

		[DataMember(Name = "schemaType")]
		public WorkspaceItemType SchemaType {
			get; set;
		}
		
		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema {
			get; set;
		}
		#endregion
	}

}
