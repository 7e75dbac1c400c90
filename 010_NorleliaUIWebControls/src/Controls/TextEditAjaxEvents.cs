/*
 * Adds no events to BaseEditAjaxEvents. Clone builds a TextEditAjaxEvents through the copy
 * constructor, whose source may be any BaseEditAjaxEvents and not only a TextEditAjaxEvents.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: TextEditAjaxEvents

	/// <summary>
	/// The events of the text edit controls.
	/// </summary>
	public class TextEditAjaxEvents : BaseEditAjaxEvents
	{
		#region Constructors: Public

		public TextEditAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public TextEditAjaxEvents(BaseEditAjaxEvents source) : base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new TextEditAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
