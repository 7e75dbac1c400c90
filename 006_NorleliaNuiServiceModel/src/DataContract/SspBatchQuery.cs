/*
 * Exposes BatchQuery under the BatchQuery SspServiceAccess name, adding no members.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[DataContract]
	[SspServiceAccess("BatchQuery")]
	public class SspBatchQuery : BatchQuery
	{
	}
}
