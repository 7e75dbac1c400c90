/*
 * Names a package schema data item and the package that holds it.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class DeletePackageSchemaDataRequest
	{
		/// <summary>
		/// Matched by name.
		/// </summary>
		[DataMember(Name = "packageSchemaDataName")]
		public string PackageSchemaDataName { get; set; }
		
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }
	}
}
