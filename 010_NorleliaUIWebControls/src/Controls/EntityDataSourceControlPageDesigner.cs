/*
 * A design-time helper for entity data source controls. It adds a many-to-many type dependence on
 * DataSourceStructureColumn to the dependences the base designer sets up.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System.ComponentModel.Design;

	/// <summary>
	/// Represents class that provides additional possibilities for the control design mode.
	/// </summary>
	public class EntityDataSourceControlPageDesigner : PageSchemaSimpleControlDesigner
	{
		
		#region Methods: Protected

		protected override void InitializeDependenceCollection(
			PageSchemaControlTypeDependenceCollection dependenceCollection) {
			
			// The base dependences are added first, and the column dependence is appended after
			// them.
			base.InitializeDependenceCollection(dependenceCollection);

			dependenceCollection.Add(new PageSchemaControlTypeDependence(
				PageSchemaControlTypeManager.GetInstanceByName("DataSourceStructureColumn"),
				PageSchemaControlTypeDependenceType.ManyToMany
			));
		}
		
		#endregion
	}
}
