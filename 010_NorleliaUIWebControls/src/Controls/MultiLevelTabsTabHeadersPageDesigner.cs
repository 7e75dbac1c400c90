/*
 * Page-schema designer that keeps the base dependences and adds a many-to-many dependence on the
 * TabHeader control type; unlike MultiLevelTabsPageDesigner it leaves AllowAddChildren as the base
 * class defines it.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: MultiLevelTabsTabHeadersPageDesigner

	using System.ComponentModel.Design;
	using System.Web.UI;
	using Norlelia.Common;

	/// <exclude/>
	public class MultiLevelTabsTabHeadersPageDesigner : PageSchemaSimpleControlDesigner
	{
		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);

			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("TabHeader"), PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion

	}

	#endregion

}
