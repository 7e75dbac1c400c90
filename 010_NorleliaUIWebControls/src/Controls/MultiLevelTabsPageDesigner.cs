/*
 * Page-schema designer for the multi-level tabs control that forbids adding child controls and
 * declares a many-to-many dependence on the TabHeader control type.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: MultiLevelTabsPageDesigner

	using System.ComponentModel.Design;
	using System.Web.UI;
	using Norlelia.Common;

	/// <exclude/>
	public class MultiLevelTabsPageDesigner : PageSchemaSimpleControlDesigner
	{
		/// <exclude/>
		public override bool AllowAddChildren { get { return false; } }

		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);

			// The type is looked up by its registered name, TabHeader, so this entry depends on
			// that registration.
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("TabHeader"), PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion

	}

	#endregion

}
