namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ToolButtonFieldControlPageDesigner

	/// <summary>
	/// Page designer of a field that holds tool buttons: tool buttons may be put into it.
	/// </summary>
	public class ToolButtonFieldControlPageDesigner : PageSchemaSimpleControlDesigner
	{
		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("ToolButton"),
				PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion
	}

	#endregion
}
