/*
 * Holds the server events of a panel: activate, deactivate, before close, close and context menu,
 * each created on the first read of its property. Cloning goes through the copy constructor, which
 * copies the activate, deactivate, before close and close events that the source has already
 * created. WriteInitialConfig adds those four events to the container configuration when they
 * exist and hold non-default settings.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: PanelAjaxEvents

	/// <summary>
	/// The events of the panels: activated, deactivated and closed.
	/// </summary>
	public class PanelAjaxEvents : ContainerAjaxEvents
	{
		#region Fields: Private

		/// <summary>
		/// Each stays null until its property is first read or a copy fills it.
		/// </summary>
		private ComponentAjaxEvent _activate;
		private ComponentAjaxEvent _contextMenu;
		private ComponentAjaxEvent _deactivate;
		private ComponentAjaxEvent _beforeClose;
		private ComponentAjaxEvent _close;

		#endregion

		#region Constructors: Public

		public PanelAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// Each copied event is a new instance whose ParentAjaxEvents is set to this object, so it
		/// belongs to the copy and not to the source; events the source never created stay null
		/// here.
		/// </summary>
		public PanelAjaxEvents(PanelAjaxEvents source) : base(source) {
			if (source._activate != null) {
				_activate = new ComponentAjaxEvent(source._activate) {
					ParentAjaxEvents = this
				};
			}
			if (source._deactivate != null) {
				_deactivate = new ComponentAjaxEvent(source._deactivate) {
					ParentAjaxEvents = this
				};
			}
			if (source._beforeClose != null) {
				_beforeClose = new ComponentAjaxEvent(source._beforeClose) {
					ParentAjaxEvents = this
				};
			}
			if (source._close != null) {
				_close = new ComponentAjaxEvent(source._close) {
					ParentAjaxEvents = this
				};
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the event raised when the user opens the context menu of the panel.
		/// </summary>
		public virtual ComponentAjaxEvent ContextMenu {
			get {
				return _contextMenu ?? (_contextMenu = new ComponentAjaxEvent(this));
			}
			set {
				_contextMenu = value;
			}
		}

		/// <summary>
		/// Read-only: the first read creates the event bound to this object, and later reads return
		/// that same instance.
		/// </summary>
		public virtual ComponentAjaxEvent Activate {
			get {
				return _activate ?? (_activate = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent Deactivate {
			get {
				return _deactivate ?? (_deactivate = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent BeforeClose {
			get {
				return _beforeClose ?? (_beforeClose = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent Close {
			get {
				return _close ?? (_close = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the fields and not the properties, so writing creates no events; each client key
		/// is lowercase, such as "beforeclose", while the converter gets the server event name.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (_activate != null && !_activate.IsDefault) {
				writer.WriteValue("activate", new AjaxEventJsonConverter { EventName = "Activate" }, _activate, null,
					ConfigOwner);
			}
			if (_deactivate != null && !_deactivate.IsDefault) {
				writer.WriteValue("deactivate", new AjaxEventJsonConverter { EventName = "Deactivate" }, _deactivate, null,
					ConfigOwner);
			}
			if (_beforeClose != null && !_beforeClose.IsDefault) {
				writer.WriteValue("beforeclose", new AjaxEventJsonConverter { EventName = "BeforeClose" }, _beforeClose, null,
					ConfigOwner);
			}
			if (_close != null && !_close.IsDefault) {
				writer.WriteValue("close", new AjaxEventJsonConverter { EventName = "Close" }, _close, null,
					ConfigOwner);
			}
		}

		/// <summary>
		/// Copies through the copy constructor, so the clone gets its own event instances.
		/// </summary>
		public override object Clone() {
			return new PanelAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
