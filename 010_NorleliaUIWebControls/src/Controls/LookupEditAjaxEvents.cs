/*
 * Adds two events, ValueSelected and InternalPrepareLookupFilter, to the text-edit event set used
 * by the lookup edit control. Each event is created on first read with this set as its owner.
 * WriteInitialConfig emits only the events whose IsDefault is false, after appending their client
 * argument names. Clone goes through the copy constructor.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Utilities.Json;
	#region Class: LookupEditAjaxEvents

	/// <summary>
	/// Event handlers for the <see cref="Norlelia.UI.WebControls.Controls.LookupEdit">LookupEdit</see> component.
	/// </summary>
	public partial class LookupEditAjaxEvents : TextEditAjaxEvents
	{
		#region Fields: Private

		/// <summary>
		/// Both fields stay null until their property is first read.
		/// </summary>
		private ComponentAjaxEvent _valueSelected;
		private ComponentAjaxEvent _internalPrepareLookupFilter;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Fires when a list items is selected.
		/// </summary>
		[ListenerArgument(2, "text", typeof(string), "The selected text")]
		[ListenerArgument(0, "el", typeof(Field), "This")]
		[ListenerArgument(1, "value", typeof(Guid), "The selected value")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description("Fires when a list items is selected.")]
		public virtual ComponentAjaxEvent ValueSelected {
			get {
				// The getter creates the event with this set as owner, so reading the property
				// never returns null.
				if (_valueSelected == null) {
					_valueSelected = new ComponentAjaxEvent(this);
				}
				return _valueSelected;
			}
		}

		/// <summary>
		/// Обработчик фильтра из свойства Lookup
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent InternalPrepareLookupFilter
		{
			get {
				if (_internalPrepareLookupFilter == null) {
					_internalPrepareLookupFilter = new ComponentAjaxEvent(this);
				}
				return _internalPrepareLookupFilter;
			}
		}

		#endregion

		#region Constructors: Public

		public LookupEditAjaxEvents(WebControl parentControl)
			: base(parentControl) {}

		public LookupEditAjaxEvents(LookupEditAjaxEvents source) : base(source) {}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Each event is written under its lower-case key only when not default. Argument names
		/// follow ListenerArgument index order, so ValueSelected sends el, value, text even though
		/// its attributes are listed out of that order.
		/// </summary>
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (ValueSelected.IsDefault == false) {
				ValueSelected.ArgumentList.AddRange(new string[] {"el", "value", "text"});
				var converter = new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
					EventName = "ValueSelected"
				};
				writer.WriteValue("valueselected", converter, ValueSelected, null, ConfigOwner);
			}
			// This event has a single el argument, matching its only ListenerArgument.
			if (InternalPrepareLookupFilter.IsDefault == false) {
				InternalPrepareLookupFilter.ArgumentList.AddRange(new string[] {"el"});
				var converter = new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
					EventName = "InternalPrepareLookupFilter"
				};
				writer.WriteValue("internalpreparelookupfilter", converter, InternalPrepareLookupFilter, null, ConfigOwner);
			}
		}

		public override object Clone() {
			return new LookupEditAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
