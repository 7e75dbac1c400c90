namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// An administrated object with flags for which kinds of rights it has; the four rights arrays
	/// are left out of the JSON when null.
	/// </summary>
	[DataContract]
	public class AdministratedObject
	{
		#region Properties: Public

		/// <summary>
		/// The unique identifier of the administrated object.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Object name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Object title.
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		/// <summary>
		/// True - there are record operation rights; otherwise - False.
		/// </summary>
		[DataMember(Name = "administratedByOperations")]
		public bool AdministratedByOperations { get; set; }

		/// <summary>
		/// True - there are column rights; otherwise - False.
		/// </summary>
		[DataMember(Name = "administratedByColumns")]
		public bool AdministratedByColumns { get; set; }

		/// <summary>
		/// True - there are individual record rights; otherwise - False.
		/// </summary>
		[DataMember(Name = "administratedByRecords")]
		public bool AdministratedByRecords { get; set; }

		/// <summary>
		/// Entity object operation rights.
		/// </summary>
		[DataMember(Name = "entitySchemaOperationsRights", EmitDefaultValue = false)]
		public EntitySchemaOperationsRights[] EntitySchemaOperationsRights { get; set; }

		/// <summary>
		/// Entity object record rights.
		/// </summary>
		[DataMember(Name = "entitySchemaRecordDefRights", EmitDefaultValue = false)]
		public EntitySchemaRecordDefRight[] EntitySchemaRecordDefRights { get; set; }

		/// <summary>
		/// Entity object column rights.
		/// </summary>
		[DataMember(Name = "entitySchemaColumnsRights", EmitDefaultValue = false)] 
		public EntitySchemaColumnRights[] EntitySchemaColumnsRights { get; set; }

		/// <summary>
		/// Entity object managed operations.
		/// </summary>
		[DataMember(Name = "entityOperationGrantees", EmitDefaultValue = false)]
		public EntityOperationGrantee[] EntityOperationGrantees { get; set; }

		#endregion
	}
}
