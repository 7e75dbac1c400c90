/*
 * Page-schema designer that keeps the base dependences and adds many-to-many dependences on four
 * control types, Button, Label, TextEdit and ComboBoxEdit, each looked up by its registered name.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: MultiLevelTabsToolsPageDesigner

	using System.ComponentModel.Design;
	using System.Web.UI;
	using Norlelia.Common;

	/// <exclude/>
	public class MultiLevelTabsToolsPageDesigner : PageSchemaSimpleControlDesigner
	{
		#region Methods: Protected

		/// <summary>
		/// The base call runs first, so these four entries are added after whatever dependences the
		/// base class registers.
		/// </summary>
		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);

			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("Button"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("Label"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("TextEdit"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("ComboBoxEdit"), PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion

	}

	#endregion

}
