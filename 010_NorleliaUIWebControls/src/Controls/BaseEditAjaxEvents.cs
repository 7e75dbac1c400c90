/*
 * An event collection for edit controls that adds no events to those it inherits from
 * FieldAjaxEvents.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: BaseEditAjaxEvents

	/// <summary>
	/// The events of the edit controls.
	/// </summary>
	public class BaseEditAjaxEvents : FieldAjaxEvents
	{
		#region Constructors: Public

		public BaseEditAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public BaseEditAjaxEvents(BaseEditAjaxEvents source) : base(source) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Overridden so that a clone keeps the BaseEditAjaxEvents type instead of the base type.
		/// </summary>
		public override object Clone() {
			return new BaseEditAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
