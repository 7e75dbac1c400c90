/*
 * Schema removal request over ServiceDataContract, taking all its members from BaseSchemaRequest.
 */
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Common;
	
	[DataContract]
	public class ServiceSchemaRemoveRequest : BaseSchemaRequest<ServiceDataContract>
	{ }
}
