/*
 * Page designer for the column collection. It marks the collection as not removable in the
 * designer and, on top of the base dependences, registers a many-to-many dependence on the
 * DataSourceStructureColumn control type, resolved by name from PageSchemaControlTypeManager.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespace: Global

	using Norlelia.Core;
	using Norlelia.Common;

	#endregion

	#region Classs: DataSourceStructureColumnCollectionPageDesigner

	/// <exclude/>
	public class DataSourceStructureColumnCollectionPageDesigner : PageSchemaSimpleControlDesigner
	{

		#region Properties: Public

		public override bool IsRemovable {
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(
				new PageSchemaControlTypeDependence(
					PageSchemaControlTypeManager.GetInstanceByName("DataSourceStructureColumn"),
					PageSchemaControlTypeDependenceType.ManyToMany)
			);
		}

		#endregion
		
	}

	#endregion

}
