/*
 * Two request contracts that address a schema by its identifier. GetSchemaInPackageDto scopes the
 * schema to a package and uses a nullable hierarchy flag. GetSchemaRequestDto implements
 * IGetSchemaRequestDto and adds a user-level flag.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetSchemaInPackageDto
	{

		#region Properties: Public

		[DataMember(Name = "schemaUId")]
		public Guid SchemaUId {get; set;}
		
		[DataMember(Name = "packageUId")]
		public Guid PackageUId {get; set;}
		
		[DataMember(Name = "useFullHierarchy")]
		public bool? UseFullHierarchy {get; set;}
		
		[DataMember(Name = "cultures")]
		public List<string> Cultures {get; set;}
		#endregion
	
	}	
	
	[DataContract]
	public class GetSchemaRequestDto: IGetSchemaRequestDto
	{

		#region Properties: Public

		[DataMember(Name = "schemaUId")]
		public Guid SchemaUId {get; set;}
		
		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy {get; set;}
		
		[DataMember(Name = "cultures")]
		public List<string> Cultures {get; set;}

		/// <summary>
		/// The wire key "userLevelSchema" differs from the property name.
		/// </summary>
		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema { get; set; }

		/// <summary>
		/// This property and CurrentEditingPackageUId have no DataMember attribute, so only code
		/// sets them and they are never serialized.
		/// </summary>
		public bool DisableActualizeDesignResource { get; set; }

		public Guid CurrentEditingPackageUId { get; set; }

		#endregion
	}
}
