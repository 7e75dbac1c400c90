/*
 * Adds no events or settings to the component events; it exists so the layout controls have their
 * own events type, kept through cloning.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: LayoutControlAjaxEvents

	/// <summary>
	/// The events of the layout controls.
	/// </summary>
	public class LayoutControlAjaxEvents : ComponentBaseAjaxEvents
	{
		#region Constructors: Public

		public LayoutControlAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public LayoutControlAjaxEvents(LayoutControlAjaxEvents source) : base(source) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Copies through the copy constructor, so a clone stays of this type.
		/// </summary>
		public override object Clone() {
			return new LayoutControlAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
