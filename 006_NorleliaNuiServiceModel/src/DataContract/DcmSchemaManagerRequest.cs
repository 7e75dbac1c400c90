namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// <see cref="DcmUserTaskManagerRequest"/> contract.
	/// </summary>
	[DataContract]
	[SspServiceAccess("DcmUserTaskManagerRequest")]
	public class DcmUserTaskManagerRequest : IReturn<SchemaManagerResponse<SchemaManagerItem>>
	{ }

	/// <summary>
	/// <see cref="DcmSchemaManagerRequest"/> contract.
	/// </summary>
	[DataContract]
	[SspServiceAccess("DcmSchemaManagerRequest")]
	public class DcmSchemaManagerRequest : IReturn<SchemaManagerResponse<SchemaManagerItem>>
	{
	}

}
