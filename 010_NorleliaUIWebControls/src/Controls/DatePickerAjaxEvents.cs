namespace Norlelia.UI.WebControls.Controls
{
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// Стряпает обработку аякс-событий.
	/// </summary>
	public class DatePickerAjaxEvents : ComponentBaseAjaxEvents
	{
		#region Constructors
		/// <summary> Create new instance.</summary>
		public DatePickerAjaxEvents(WebControl parentControl)
			: base(parentControl) {
		}

		/// <summary> Copy constructor.</summary>
		/// <param name="source">Copy source.</param>
		public DatePickerAjaxEvents(DatePickerAjaxEvents source)
			: base(source) {
		}
		#endregion

		#region Fields: Private
		/// <summary>
		/// Each event object is created on first access, not in the constructor.
		/// </summary>
		private ComponentAjaxEvent _blur;
		private ComponentAjaxEvent _focus;
		private ComponentAjaxEvent _change;
		#endregion

		#region Properties: Public

		/// <summary>
		/// Fires when this field loses input focus.
		/// <list type="bullets">
		/// <item>
		/// <term><c>el</c>:<description>
		/// <see cref="Field">Ext.form.Field</see>
		/// this</description></term>
		/// </item>
		/// </list>
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires when this field loses input focus.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent Blur {
			// Any read creates the event. The IsDefault checks in WriteInitialConfig therefore
			// create all three events.
			get {
				if (_blur == null) {
					_blur = new ComponentAjaxEvent(this);
				}

				return _blur;
			}
		}

		/// <summary>
		/// Fires when this field receives input focus.
		/// <list type="bullets">
		/// <item>
		/// <term><c>el</c>:<description>
		/// <see cref="Field">Ext.form.Field</see>
		/// this</description></term>
		/// </item>
		/// </list>
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires when this field receives input focus.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent Focus {
			get {
				if (_focus == null) {
					_focus = new ComponentAjaxEvent(this);
				}

				return _focus;
			}
		}

		/// <summary>Fires just before the field blurs if the field value has changed.
		/// <list type="bullets">
		/// <item>
		/// <term><c>el</c>:<description>
		/// <see cref="Field">Ext.form.Field</see>
		/// this</description></term>
		/// </item>
		/// <item>
		/// <term><c>newValue</c>:<description>
		/// The new value</description></term>
		/// </item>
		/// <item>
		/// <term><c>oldValue</c>:<description>
		/// The original value</description></term>
		/// </item>
		/// </list>
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires just before the field blurs if the field value has changed.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(1, "newValue", typeof(string), "The new value")]
		[ListenerArgument(2, "oldValue", typeof(string), "The original value")]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent Change
		{
			get
			{
				if (_change == null)
				{
					_change = new ComponentAjaxEvent(this);
				}

				return _change;
			}
		}
		#endregion

		#region Methods: Public
		/// <inheritdoc cref="Component.WriteInitialConfig" />
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			
				// An event is written to the client config only when it is not in its default
				// state.
				if (!Blur.IsDefault)
				{
					// The argument names must follow the order of the ListenerArgument attributes
					// on the property.
					Blur.ArgumentList.AddRange(new[] { "el" });
					
					// EventName is the server property name, here "Blur", while the config key is
					// the lower-case client name "blur".
					var jsonConverter = new AjaxEventJsonConverter {
						EventName = nameof(Blur)
					};
					
					writer.WriteValue("blur", jsonConverter, Blur,
						ownerObj: ConfigOwner);
				}
				if (!Focus.IsDefault)
				{
					Focus.ArgumentList.AddRange(new[] { "el" });
					
					var jsonConverter = new AjaxEventJsonConverter {
						EventName = nameof(Focus)
					};
					
					writer.WriteValue("focus", jsonConverter, Focus,
						ownerObj: ConfigOwner);
				}
				if (!Change.IsDefault)
				{
					// The order el, newValue, oldValue matches the ListenerArgument indexes 0, 1
					// and 2 on Change.
					Change.ArgumentList.AddRange(new[] { "el", "newValue", "oldValue" });
					var jsonConverter = new AjaxEventJsonConverter {
						EventName = nameof(Change)
					};
					
					writer.WriteValue("change", jsonConverter, Change, 
						ownerObj: ConfigOwner);
				}
		}
		#endregion
	}
}
