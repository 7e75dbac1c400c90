namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// <see cref="GetSchemaColumnsInformationRequest"/> contract.
	/// </summary>
	[DataContract]
	public class GetSchemaColumnsInformationRequest
	{

		/// <summary>
		/// Gets or sets unique identifier of the entity schema.
		/// </summary>
		[DataMember(Name = "entitySchemaUId")]
		public Guid EntitySchemaUId { get; set; }

		/// <summary>
		/// Gets or sets array of meta paths for schema columns.
		/// </summary>
		[DataMember(Name = "schemaColumnMetaPaths")]
		public string[] SchemaColumnMetaPaths { get; set; }

	}

}
