/*
 * FilteredSelectQuery unchanged, tagged with SspServiceAccess under the method name
 * FilteredSelectQuery.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[SspServiceAccess("FilteredSelectQuery")]
	public class SspFilteredSelectQuery : FilteredSelectQuery
	{ }
}
