/*
 * Insert query request; it adds nothing to BaseQuery, so column values and root schema come from
 * there.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Newtonsoft.Json.Linq;

	[SspServiceAccess("InsertQuery")]
	public class InsertQuery : BaseQuery
	{
	}
}
