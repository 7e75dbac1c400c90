/*
 * A component with no members of its own. Its copy constructor lets Component copy the CSS
 * classes, the margins and the renderTo setting.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Web.UI;

	#endregion

	#region Class: ChartAxis

	/// <summary>
	/// 
	/// </summary>
	public class ChartAxis : Component
	{
		#region Constructors: Public

		public ChartAxis() {
		}

		#endregion

		#region Constructors: Protected

		protected ChartAxis(ChartAxis source) : base(source) {
		}

		#endregion
	}

	#endregion
}
