/*
 * Design-time rules for chart axes: an axis depends on its parent, takes no child controls, and
 * cannot be removed, while series can.
 */
using System.Web.UI;

namespace Norlelia.UI.WebControls.Controls
{
    /// <summary>
    ///		Класс дизайнера осей диаграмм.
    /// </summary>
    public class ChartAxisControlDesigner : PageSchemaControlDesigner
    {
        public override bool ParentDepended {
            get {
                return true;
            }
        }

        public override bool AllowAddChildren {
            get {
                return false;
            }
        }

        public override bool IsRemovable {
            get {
                return false;
            }
        }
    }
}
