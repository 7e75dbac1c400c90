namespace Norlelia.Core.Entities
{
	using System;

	#region Class: EntitySchemaOppositeReferenceInfo

	/// <summary>
	/// A lookup column of another schema that references a schema (the opposite side of the reference):
	/// the schema and the column.
	/// </summary>
	public class EntitySchemaOppositeReferenceInfo
	{
		#region Properties: Public

		public Guid SchemaUId { get; set; }

		public string SchemaName { get; set; }

		public string SchemaCaption { get; set; }

		public Guid ColumnUId { get; set; }

		public string ColumnName { get; set; }

		public string ColumnCaption { get; set; }

		#endregion
	}

	#endregion
}
