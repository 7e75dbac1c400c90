/*
 * Schema request over ServiceDataContract; it adds nothing to BaseSchemaRequest.
 */
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Common;

	[DataContract]
	public class ServiceSchemaRequest : BaseSchemaRequest<ServiceDataContract>
	{ }
}
