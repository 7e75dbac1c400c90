/*
 * Empty request whose IReturn marker declares a SchemaManagerResponse of SchemaManagerItem as the
 * reply type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ClientUnitSchemaManagerRequest : IReturn<SchemaManagerResponse<SchemaManagerItem>>
	{
	}
}
