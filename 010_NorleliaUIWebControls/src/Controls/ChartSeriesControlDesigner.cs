/*
 * Design-time rules for chart series: a series depends on its parent and takes no child controls,
 * but unlike an axis it can be removed.
 */
using System.Web.UI;

namespace Norlelia.UI.WebControls.Controls
{
    /// <summary>
    ///		Класс дизайнера серий диаграмм.
    /// </summary>
    public class ChartSeriesControlDesigner : PageSchemaControlDesigner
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
                return true;
            }
        }
    }
}
