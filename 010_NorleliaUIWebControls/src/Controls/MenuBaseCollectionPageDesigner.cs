/*
 * A page designer for menu collections that reports itself as not removable and declares
 * many-to-many dependencies on three menu control types.
 */
namespace Norlelia.UI.WebControls.Controls {
	#region Using Directives


	#endregion

	#region Class: MenuBaseCollectionPageDesigner

	/// <exclude />
	public class MenuBaseCollectionPageDesigner : PageSchemaSimpleControlDesigner {
        #region Properties: Public

        public override bool IsRemovable => false;

        #endregion

		#region Methods: Protected

		/// <summary>
		/// The base dependencies are added first, then the MenuItem, MenuSeparator and
		/// CheckMenuItem types, each looked up by name through PageSchemaControlTypeManager.
		/// </summary>
		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
            base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(new PageSchemaControlTypeDependence(
				PageSchemaControlTypeManager.GetInstanceByName("MenuItem"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(
				PageSchemaControlTypeManager.GetInstanceByName("MenuSeparator"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(
				PageSchemaControlTypeManager.GetInstanceByName("CheckMenuItem"), PageSchemaControlTypeDependenceType.ManyToMany));
		}

		#endregion

	} // class MenuBaseCollectionPageDesigner

	#endregion

}
