/*
 * A concrete panel that adds nothing to PanelBase; its copy constructor hands the source on to the
 * base copy.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Web.UI;

	#endregion

	#region Class: Panel

	/// <summary>
	/// 
	/// </summary>
	public class Panel : PanelBase
	{
		#region Constructors: Public

		public Panel() {
		}

		#endregion

		#region Constructors: Protected

		protected Panel(Panel source) : base(source) {
		}

		#endregion
	}

	#endregion
}
