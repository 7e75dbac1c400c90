/*
 * A simple control designer variant that differs only in refusing child controls.
 */
namespace Norlelia.UI.WebControls
{
	public class PageSchemaBlankControlDesigner : PageSchemaSimpleControlDesigner
	{

		#region Propeties: Public

		public override bool AllowAddChildren
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
