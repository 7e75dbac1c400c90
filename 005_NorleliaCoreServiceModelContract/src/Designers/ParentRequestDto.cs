/*
 * Request contract naming a package and a client unit schema type, with flags for extended
 * schemas, full hierarchy and user-level schemas.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class ParentRequestDto
	{
		#region Properties: Public

		[DataMember(Name = "packageUId")]
		public Guid PackageUId {get; set;}

		[DataMember(Name = "allowExtended")]
		public bool AllowExtended {get; set;}

		[DataMember(Name = "schemaType")]
		public ClientUnitSchemaType SchemaType { get; set; }

		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy { get; set;}

		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema { get; set; }
		#endregion
	}
}
