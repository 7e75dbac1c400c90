/*
 * LookupSelectQuery unchanged, tagged with SspServiceAccess under the method name
 * LookupSelectQuery.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[SspServiceAccess("LookupSelectQuery")]
	public class SspLookupSelectQuery : LookupSelectQuery
	{ }
}
