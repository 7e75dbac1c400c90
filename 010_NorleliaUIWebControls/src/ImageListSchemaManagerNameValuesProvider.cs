/*
 * Gives the base name values provider the image list schema manager, fetched by name from the
 * connection; sourceObject is ignored.
 */
namespace Norlelia.UI.WebControls
{
	using Norlelia.Core;

	public class ImageListSchemaManagerNameValuesProvider : DesignModeSchemaManagerNameValuesProvider
	{
		#region Methods: Protected

		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			return userConnection.GetSchemaManager("ImageListSchemaManager");
		}

		#endregion
	}
}
