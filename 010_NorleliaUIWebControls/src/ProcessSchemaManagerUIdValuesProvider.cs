/*
 * Makes ProcessSchemaManager the manager whose UIds this design-mode provider offers.
 */
using Norlelia.Core;

namespace Norlelia.UI.WebControls
{

	public class ProcessSchemaManagerUIdValuesProvider : DesignModeManagerExceptedUIdValuesProvider
	{
		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			return userConnection.GetSchemaManager("ProcessSchemaManager");
		}
	}

}
