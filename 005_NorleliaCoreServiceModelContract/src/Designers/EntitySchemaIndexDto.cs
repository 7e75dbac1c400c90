/*
 * Describes an index of an entity schema. EntitySchemaIndexDto inherits the identifier and name
 * from MetaItemDto and adds uniqueness and auto-naming flags. Its Columns sequence has one entry
 * per indexed column, and each entry points at a schema column through ColumnUId.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class EntitySchemaIndexColumnDto
	{

		#region Properties: Public

		[DataMember(Name = "uId")]
		public Guid UId {get; set;}

		[DataMember(Name = "name")]
		public string Name {get; set;}

		/// <summary>
		/// Nullable, so a column entry can carry no sort direction at all.
		/// </summary>
		[DataMember(Name = "orderDirection")]
		public int? OrderDirection { get; set; }

		[DataMember(Name="columnUId")]
		public Guid ColumnUId { get; set; }

		#endregion
	}

	[DataContract]
	public class EntitySchemaIndexDto: MetaItemDto
	{
		#region Properties: Public

		[DataMember(Name = "isUnique")]
		public bool IsUnique { get; set;}

		[DataMember(Name = "isAutoName")]
		public bool IsAutoName { get; set;}

		[DataMember(Name = "columns")]
		public IEnumerable<EntitySchemaIndexColumnDto> Columns { get; set; }

		#endregion
	}
}
