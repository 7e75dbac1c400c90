/*
 * Data contract response for service schemas, adding nothing to BaseResponse.
 */
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Nui.ServiceModel.DataContract;
	
	[DataContract]
	public class ServiceSchemaResponse : BaseResponse
	{ }
}
