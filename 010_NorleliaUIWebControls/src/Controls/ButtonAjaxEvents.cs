/*
 * Adds a Click event to the component events of a button. The event object is created only when
 * Click is first read. A copy gets its own Click, bound to the copy. The client configuration gets
 * a click entry only when the event has a server handler, a process handler or client script.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: ButtonAjaxEvents

	/// <summary>
	/// The events of the buttons: clicked.
	/// </summary>
	[DesignModeEvent(Name = "Click", Group = "General", Position = 1)]
	public class ButtonAjaxEvents : ComponentBaseAjaxEvents
	{
		#region Fields: Private

		private ComponentAjaxEvent _click;

		#endregion

		#region Constructors: Public

		public ButtonAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public ButtonAjaxEvents(ButtonAjaxEvents source) : base(source) {
			if (source._click != null) {
				// The copy is re-bound to this collection so that it does not stay attached to the
				// source collection.
				_click = new ComponentAjaxEvent(source._click) {
					ParentAjaxEvents = this
				};
			}
		}

		#endregion

		#region Properties: Public

		public virtual ComponentAjaxEvent Click {
			get {
				return _click ?? (_click = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Reading the field rather than Click avoids creating an event object just to find it
			// empty.
			if (_click != null && !_click.IsDefault) {
				writer.WriteValue("click", new AjaxEventJsonConverter { EventName = "Click" }, _click, null,
					ConfigOwner);
			}
		}

		public override object Clone() {
			return new ButtonAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
