/*
 * Request contract that names a schema inside a package, with a full-hierarchy flag and a list of
 * culture names.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetSchemaDesignItemDto
	{

		#region Properties: Public

		[DataMember(Name = "name")]
		public string Name {get; set;}

		[DataMember(Name = "packageUId")]
		public Guid PackageUId {get; set;}

		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy {get; set;}

		[DataMember(Name = "cultures")]
		public List<string> Cultures {get; set;}

		#endregion
	}
}
