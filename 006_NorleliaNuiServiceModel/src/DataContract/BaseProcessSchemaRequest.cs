namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core;
	using Norlelia.Core.Process;

	/// <summary>
	/// Represents generic base container for the <typeparamref name="TSchema"/> process schema.
	/// </summary>
	[DataContract]
	public class BaseProcessSchemaRequest<TSchema> : IReturn<SchemaResponse<ContractBaseProcessSchema<TSchema>>>
		where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets unique identifier of <typeparamref name="TSchema"/> process schema.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Gets or sets the package unique identifier.
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		#endregion
	}

	/// <summary>
	/// Represents generic base container for the <typeparamref name="TSchema"/> process schema.
	/// </summary>
	[DataContract]
	public class RemoveBaseProcessSchemaRequest<TSchema> : BaseProcessSchemaRequest<TSchema>
		where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>
	{}
}
