/*
 * Request that derives from SchemaDesignerResponse and carries package schema data: entity name,
 * records, filters and column lists.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class UpdatePackageSchemaDataRequest : SchemaDesignerResponse
	{
		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName { get; set; }

		/// <summary>
		/// Records as untyped objects.
		/// </summary>
		[DataMember(Name = "recordList")]
		public List<object> RecordList { get; set; }

		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }
		
		[DataMember(Name = "packageSchemaDataName")]
		public string PackageSchemaDataName { get; set; }

		/// <summary>
		/// Filters carried already serialized as a string.
		/// </summary>
		[DataMember(Name = "serializedFilters")]
		public string SerializedFilters { get; set; }

		[DataMember(Name = "columns")]
		public List<string> Columns { get; set; }

		/// <summary>
		/// Kept apart from Columns.
		/// </summary>
		[DataMember(Name = "forceUpdateColumns")]
		public List<string> ForceUpdateColumns { get; set; }
	}
}
