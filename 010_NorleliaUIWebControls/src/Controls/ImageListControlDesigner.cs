/*
 * Design-time description of the image list. It accepts child controls and does not depend on a
 * parent. It also registers a many-to-many dependence on the control type looked up by the name
 * "ImageListItem".
 */
namespace Norlelia.UI.WebControls.Controls
{
	public class ImageListControlDesigner : PageSchemaControlDesigner
	{
		#region Propeties: Public

		public override bool AllowAddChildren
		{
			get
			{
				return true;
			}
		}

		public override bool ParentDepended
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection)
		{
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(new PageSchemaControlTypeDependence(
				PageSchemaControlTypeManager.GetInstanceByName("ImageListItem"), PageSchemaControlTypeDependenceType.ManyToMany));
		}


		#endregion
	}
}
