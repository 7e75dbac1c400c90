/*
 * Empty subclass of SelectQuery.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Common;
	using Norlelia.Core;

	public class LookupSelectQuery : SelectQuery
	{
	}
}
