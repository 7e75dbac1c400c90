/*
 * Batch request contract. It lists several schemas by name, each with its own forward reference
 * paths, and all of them share one package, hierarchy flag and culture list.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetSchemesDesignItemDto
	{

		#region Properties: Public

		[DataMember(Name = "schemesInfo")]
		public List<SchemaDesignItemInfo> SchemesInfo { get; set; }
		
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy { get; set; }

		[DataMember(Name = "cultures")]
		public List<string> Cultures { get; set; }
		#endregion
	
	}

	[DataContract]
	public class SchemaDesignItemInfo
	{

		#region Properties: Public
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }
		
		/// <summary>
		/// Plain strings; nothing here checks the format of a path.
		/// </summary>
		[DataMember(Name = "forwardReferencePaths")]
		public List<string> ForwardReferencePaths { get; set; }
		#endregion
	
	}
}
