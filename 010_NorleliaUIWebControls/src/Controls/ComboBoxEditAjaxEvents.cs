namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;

	#endregion

	#region Class: ComboBoxEditAjaxEvents

	/// <summary>
	/// The events of a combo box: the edit events and the internal request of the filters of
	/// its list.
	/// </summary>
	public class ComboBoxEditAjaxEvents : BaseEditAjaxEvents
	{
		#region Fields: Private

		private ComponentAjaxEvent _internalPrepareLookupFilter;

		#endregion

		#region Constructors: Public

		public ComboBoxEditAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public ComboBoxEditAjaxEvents(ComboBoxEditAjaxEvents source) : base(source) {
			if (source._internalPrepareLookupFilter != null) {
				_internalPrepareLookupFilter = new ComponentAjaxEvent(source._internalPrepareLookupFilter) {
					ParentAjaxEvents = this
				};
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the event in which the client asks the server for the filters of the list.
		/// </summary>
		[Browsable(false)]
		public ComponentAjaxEvent InternalPrepareLookupFilter {
			get {
				return _internalPrepareLookupFilter ??
					(_internalPrepareLookupFilter = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(Norlelia.UI.WebControls.Utilities.Json.ClientConfigWriter writer,
				IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (_internalPrepareLookupFilter != null && !_internalPrepareLookupFilter.IsDefault) {
				writer.WriteValue("internalpreparelookupfilter",
					new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
						EventName = "InternalPrepareLookupFilter"
					}, _internalPrepareLookupFilter, null, ConfigOwner);
			}
		}

		public override object Clone() {
			return new ComboBoxEditAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
