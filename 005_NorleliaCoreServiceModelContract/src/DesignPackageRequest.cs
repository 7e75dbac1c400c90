/*
 * Request naming a schema by optional Guid, plus a user-level flag.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	#region Class: DesignPackageRequest

	[DataContract]
	public class DesignPackageRequest
	{

		#region Properties: Public

		/// <summary>
		/// Nullable, so an absent schemaUId deserializes as null rather than an empty Guid.
		/// </summary>
		[DataMember(Name = "schemaUId")]
		public Guid? SchemaUId { get; set; }

		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema { get; set; }

		#endregion

	}

	#endregion

}
