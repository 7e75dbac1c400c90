/*
 * Supplies PageSchemaManager as the manager whose schema UIds this design-mode provider offers.
 */
using Norlelia.Core;

namespace Norlelia.UI.WebControls
{

	public class PageSchemaManagerExceptedUIdValuesProvider : DesignModeSchemaManagerExceptedUIdValuesProvider
	{
		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			return userConnection.GetSchemaManager("PageSchemaManager");
		}

	}

}
