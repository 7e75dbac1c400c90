namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core.DcmProcess;

	/// <summary>
	/// <see cref="RemoveDcmSchemaRequest"/> contract.
	/// </summary>
	[DataContract]
	public class RemoveDcmSchemaRequest : RemoveBaseProcessSchemaRequest<DcmSchema>
	{
	}

	/// <summary>
	/// <see cref="DcmSchemaResponse"/> contract.
	/// </summary>
	[DataContract]
	public class DcmSchemaResponse : BaseProcessSchemaResponse
	{
	}
}
