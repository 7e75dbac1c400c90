/*
 * Design-time description of an image list item: it takes no child controls and, unlike the list,
 * depends on its parent.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using Norlelia.UI.WebControls;

	public class ImageListItemControlDesigner : PageSchemaBlankControlDesigner
	{
		#region Propeties: Public

		public override bool AllowAddChildren
		{
			get
			{
				return false;
			}
		}

		public override bool ParentDepended
		{
			get
			{
				return true;
			}
		}

		#endregion
	}
}
