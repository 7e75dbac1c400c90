namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core;

	/// <summary>
	/// Represents unmasking value request data contract.
	/// </summary>
	[DataContract]
	public class ValueUnmaskingRequest
	{
		/// <summary>
		/// Gets or sets the schema name.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }

		/// <summary>
		/// Gets or sets the column name.
		/// </summary>
		[DataMember(Name = "columnName")]
		public string ColumnName { get; set; }

		/// <summary>
		/// Gets or sets the record identifier.
		/// </summary>
		[DataMember(Name = "recordId")]
		public string RecordId { get; set; }
	}
}
