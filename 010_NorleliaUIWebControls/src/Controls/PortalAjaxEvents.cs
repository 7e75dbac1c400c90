namespace Norlelia.UI.WebControls.Controls
{
	#region Class: PortalAjaxEvents

	/// <summary>
	/// The events of a portal: those of a panel.
	/// </summary>
	public class PortalAjaxEvents : PanelAjaxEvents
	{
		#region Constructors: Public

		public PortalAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public PortalAjaxEvents(PortalAjaxEvents source) : base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new PortalAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
