/*
 * Exposes SelectQuery under the SelectQuery SspServiceAccess name with no added members.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[SspServiceAccess("SelectQuery")]
	public class SspSelectQuery : SelectQuery
	{
	}
}
