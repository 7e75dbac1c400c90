/*
 * Empty subclass of SelectQuery.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Factories;

	public class ListSelectQuery : SelectQuery
	{
	}
}
