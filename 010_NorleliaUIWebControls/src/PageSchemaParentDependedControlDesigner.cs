/*
 * Control designer that differs from its base only by reporting ParentDepended as true.
 */
namespace Norlelia.UI.WebControls
{
	#region Class: PageSchemaParentDependedControlDesigner

	public class PageSchemaParentDependedControlDesigner : Norlelia.UI.WebControls.PageSchemaControlDesigner {
		public override bool ParentDepended {
			get {
				return true;
			}
		}
	}

	#endregion
}
