/*
 * ListSelectQuery unchanged, tagged with SspServiceAccess under the method name ListSelectQuery.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[SspServiceAccess("ListSelectQuery")]
	public class SspListSelectQuery : ListSelectQuery
	{ }
}
