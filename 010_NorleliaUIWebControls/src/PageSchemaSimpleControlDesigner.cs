/*
 * Designer for controls that do not depend on a parent. All its other rules are the inherited
 * defaults.
 */
namespace Norlelia.UI.WebControls
{
    public class PageSchemaSimpleControlDesigner: PageSchemaControlDesigner
    {
        public override bool ParentDepended {
            get {
                return false;
            }
        }
    }
}
