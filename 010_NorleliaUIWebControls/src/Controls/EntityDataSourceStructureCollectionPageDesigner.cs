/*
 * Page designer for an entity data source structure collection. On top of the base dependences, it
 * registers a many-to-many dependence on the EntityDataSourceStructure control type, resolved by
 * name through PageSchemaControlTypeManager.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespace: Global

	using Norlelia.Core;
	using Norlelia.Common;

	#endregion

	#region Classs: EntityDataSourceStructureCollectionPageDesigner

	/// <exclude/>
	public class EntityDataSourceStructureCollectionPageDesigner : PageSchemaSimpleControlDesigner
	{
		
		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(
				new PageSchemaControlTypeDependence(
					PageSchemaControlTypeManager.GetInstanceByName("EntityDataSourceStructure"),
					PageSchemaControlTypeDependenceType.ManyToMany)
			);
		}

		#endregion
		
	}

	#endregion

}
