/*
 * Holds the show, before-hide, hide and before-destroy events of a client component. Each event
 * field stays null until its property is first read, so unused events are left out of the client
 * configuration. The copy constructor clones only the events the source has created and binds each
 * clone to the new collection. WriteInitialConfig first lets the base record the config owner. It
 * then writes each created, non-default event under its lower-case client name and passes
 * ConfigOwner to the converter.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: ComponentBaseAjaxEvents

	/// <summary>
	/// The events common to the client components: shown, hidden and destroyed.
	/// </summary>
	public class ComponentBaseAjaxEvents : ComponentAjaxEvents
	{
		#region Fields: Private

		/// <summary>
		/// Each field is null until its property is read, so the copy constructor and
		/// WriteInitialConfig test the fields rather than the properties.
		/// </summary>
		private ComponentAjaxEvent _show;
		private ComponentAjaxEvent _beforeHide;
		private ComponentAjaxEvent _hide;
		private ComponentAjaxEvent _beforeDestroy;

		#endregion

		#region Constructors: Public

		public ComponentBaseAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public ComponentBaseAjaxEvents(ComponentBaseAjaxEvents source) : base(source) {
			if (source._show != null) {
				_show = new ComponentAjaxEvent(source._show) {
					ParentAjaxEvents = this
				};
			}
			if (source._beforeHide != null) {
				_beforeHide = new ComponentAjaxEvent(source._beforeHide) {
					ParentAjaxEvents = this
				};
			}
			if (source._hide != null) {
				_hide = new ComponentAjaxEvent(source._hide) {
					ParentAjaxEvents = this
				};
			}
			if (source._beforeDestroy != null) {
				_beforeDestroy = new ComponentAjaxEvent(source._beforeDestroy) {
					ParentAjaxEvents = this
				};
			}
		}

		#endregion

		#region Properties: Public

		public virtual ComponentAjaxEvent Show {
			get {
				return _show ?? (_show = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent BeforeHide {
			get {
				return _beforeHide ?? (_beforeHide = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent Hide {
			get {
				return _hide ?? (_hide = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent BeforeDestroy {
			get {
				return _beforeDestroy ?? (_beforeDestroy = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// This call must come first: it stores a non-null owner, which ConfigOwner then
			// returns for the writes below.
			base.WriteInitialConfig(writer, owner);
			// An event is default when it has no server handler, is not handled by a process and
			// has no client script; such events are skipped.
			if (_show != null && !_show.IsDefault) {
				writer.WriteValue("show", new AjaxEventJsonConverter { EventName = "Show" }, _show, null,
					ConfigOwner);
			}
			if (_beforeHide != null && !_beforeHide.IsDefault) {
				writer.WriteValue("beforehide", new AjaxEventJsonConverter { EventName = "BeforeHide" }, _beforeHide, null,
					ConfigOwner);
			}
			if (_hide != null && !_hide.IsDefault) {
				writer.WriteValue("hide", new AjaxEventJsonConverter { EventName = "Hide" }, _hide, null,
					ConfigOwner);
			}
			if (_beforeDestroy != null && !_beforeDestroy.IsDefault) {
				writer.WriteValue("beforedestroy", new AjaxEventJsonConverter { EventName = "BeforeDestroy" }, _beforeDestroy, null,
					ConfigOwner);
			}
		}

		/// <summary>
		/// Returns a ComponentBaseAjaxEvents copy; derived collections such as ButtonAjaxEvents
		/// override this to keep their own type.
		/// </summary>
		public override object Clone() {
			return new ComponentBaseAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
