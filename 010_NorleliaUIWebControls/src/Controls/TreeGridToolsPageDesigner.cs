namespace Norlelia.UI.WebControls.Controls
{
	#region Class: TreeGridToolsPageDesigner

	/// <summary>
	/// Page designer of a tree grid: buttons and spacers may be put onto its toolbar.
	/// </summary>
	public class TreeGridToolsPageDesigner : PageSchemaSimpleControlDesigner
	{
		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("Button"),
				PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("Spacer"),
				PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion
	}

	#endregion
}
