/*
 * Holds the client-side AJAX events of a form field and carries them through design-time metadata,
 * cloning and the client configuration. Each event is created on first read of its property, so an
 * event never touched stays null in its private field. Only Change, Focus and Blur take part in
 * metadata: ApplyMetaDataValue reads them under keys CY1 to CY3, CompleteApplyingMetaDataValues
 * then points them back at this owner, WriteMetaData writes the non-null ones and the copy
 * constructor copies them. WriteInitialConfig instead covers all seven events, writing each one
 * that is not default under its lower-case client name.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Import

	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: FieldAjaxEvents

	/// <summary>
	/// Registers Change, Focus and Blur for the designer in Position order; their MetaPropertyName
	/// values equal the private constants below, which are the keys used when metadata is read and
	/// written.
	/// </summary>
	[DesignModeEvent(
		Name = "Change",
		Group = "Action",
		Position = 1,
		UsageType = DesignModeUsageType.GetSet,
		MetaPropertyName = "CY1"
	)]
	
	[DesignModeEvent(
		Name = "Focus",
		Group = "Action",
		Position = 2,
		UsageType = DesignModeUsageType.GetSet,
		MetaPropertyName = "CY2"
	)]
	
	[DesignModeEvent(
		Name = "Blur",
		Group = "Action",
		Position = 3,
		UsageType = DesignModeUsageType.GetSet,
		MetaPropertyName = "CY3"
	)]

	public class FieldAjaxEvents : LayoutControlAjaxEvents
	{
		#region Constants: Private

		/// <summary>
		/// Keys of the nested metadata objects; ApplyMetaDataValue matches on them and
		/// WriteMetaData writes under them, so changing one leaves metadata saved under the old key
		/// unread.
		/// </summary>
		private const string ChangePropertyName = "CY1";
		private const string FocusPropertyName = "CY2";
		private const string BlurPropertyName = "CY3";

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates no events; each one is built the first time its property is read.
		/// </summary>
		public FieldAjaxEvents(WebControl parentControl) : base(parentControl) { }

		#endregion

		#region Constructors: Public

		/// <param name="source">Source object.</param>
		public FieldAjaxEvents(FieldAjaxEvents source) : base(source) {
			// Tests the source's fields rather than its properties so that copying creates no
			// events on the source. Only set events are copied, and each copy is pointed at this
			// owner instead of the source; Invalid, SpecialKey, Valid and DblClick start null
			// here.
			if (source._change != null) {
				_change = new ComponentAjaxEvent(source.Change);
				_change.ParentAjaxEvents = this;
			}
			if (source._focus != null) {
				_focus = new ComponentAjaxEvent(source.Focus);
				_focus.ParentAjaxEvents = this;
			}
			if (source._blur != null) {
				_blur = new ComponentAjaxEvent(source.Blur);
				_blur.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public

		private ComponentAjaxEvent _blur;
		/// <summary><p>Client-side AJAX Event.</p></summary>
		/// <remarks><p>Fires when this field loses input focus.</p></remarks>
		[Description("Fires when this field loses input focus.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Blur {
			get {
				// The new event is bound to this collection; until this runs the field stays null,
				// which WriteMetaData and the copy constructor rely on to skip unused events.
				if (_blur == null) {
					_blur = new ComponentAjaxEvent(this);
				}
				return _blur;
			}
		}
		private ComponentAjaxEvent _change;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires just before the field blurs if the field value has changed.</p></remarks>
		[Description("Fires just before the field blurs if the field value has changed.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[ListenerArgument(1, "newValue", typeof(object), "The new value")]
		[ListenerArgument(2, "oldValue", typeof(object), "The original value")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Change {
			get {
				if (_change == null) {
					_change = new ComponentAjaxEvent(this);
				}
				return _change;
			}
		}
		private ComponentAjaxEvent _focus;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires when this field receives input focus.</p></remarks>
		[Description("Fires when this field receives input focus.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Focus {
			get {
				if (_focus == null) {
					_focus = new ComponentAjaxEvent(this);
				}
				return _focus;
			}
		}
		/// <summary>
		/// Invalid, SpecialKey, Valid and DblClick have no metadata key, so ApplyMetaDataValue and
		/// WriteMetaData never touch them; they only reach the client configuration.
		/// </summary>
		private ComponentAjaxEvent _invalid;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires after the field has been marked as invalid.</p></remarks>
		[Description("Fires after the field has been marked as invalid.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[ListenerArgument(1, "msg", typeof(string), "the validation message")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Invalid {
			get {
				if (_invalid == null) {
					_invalid = new ComponentAjaxEvent(this);
				}
				return _invalid;
			}
		}
		private ComponentAjaxEvent _specialKey;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires when any key related to navigation (arrows, tab, enter, esc, etc.) is pressed.</p></remarks>
		[Description("Fires when any key related to navigation (arrows, tab, enter, esc, etc.) is pressed.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[ListenerArgument(1, "e", typeof(object), "The event object")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent SpecialKey {
			get {
				if (_specialKey == null) {
					_specialKey = new ComponentAjaxEvent(this);
				}
				return _specialKey;
			}
		}
		private ComponentAjaxEvent _valid;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires after the field has been validated with no errors.</p></remarks>
		[Description("Fires after the field has been validated with no errors.")]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent Valid {
			get {
				if (_valid == null) {
					_valid = new ComponentAjaxEvent(this);
				}
				return _valid;
			}
		}
	    private ComponentAjaxEvent _dblClick;
	    /// <summary>
	    /// Client-side AJAX Event that fires when the field receives a double click.
	    /// </summary>
	    [ListenerArgument(0, "el", typeof(Field), "this")]
	    [ListenerArgument(1, "e", typeof(object), "The event object")]
	    [NotifyParentProperty(true)]
	    [TypeConverter(typeof(ExpandableObjectConverter))]
	    [PersistenceMode(PersistenceMode.InnerProperty)]
	    public virtual ComponentAjaxEvent DblClick {
	        get {
	            if (_dblClick == null) {
	                _dblClick = new ComponentAjaxEvent(this);
	            }
	            return _dblClick;
	        }
	    }
		#endregion

		#region Methods: Protected

		///<inheritdoc />
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base handles its own keys first; this switch reacts only to CY1 to CY3 and
			// ignores every other name. For a match, ReadInto steps into the nested object, the
			// getter creates the event if needed, the event reads its values, and ReadOut steps
			// back out so the reader is positioned for the next key.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ChangePropertyName:
					reader.ReadInto();
					Change.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case FocusPropertyName:
					reader.ReadInto();
					Focus.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BlurPropertyName:
					reader.ReadInto();
					Blur.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		///<inheritdoc />
		protected override void CompleteApplyingMetaDataValues() {
			// Runs once metadata values are applied and points each existing persisted event back
			// at this collection; null events are skipped, so nothing is created here.
			if (_change != null) {
				_change.ParentAjaxEvents = this;
			}
			if (_focus != null) {
				_focus.ParentAjaxEvents = this;
			}
			if (_blur != null) {
				_blur.ParentAjaxEvents = this;
			}
		}
		
		#endregion
		
		#region Methods: Public

		///<inheritdoc />
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// After the base config, events that are not default are written in a fixed order:
			// blur, change, focus, invalid, specialkey, valid, dblclick. Reading each property
			// here creates the event if it was null, so after this call all seven fields are set
			// and a later WriteMetaData writes Change, Focus and Blur.
			base.WriteInitialConfig(writer, owner);
			if (!Blur.IsDefault) {
				Blur.ArgumentList.AddRange(new[]{"el"});
				var converter = new AjaxEventJsonConverter {EventName = "Blur"};
				writer.WriteValue("blur", converter, Blur, null, ConfigOwner);
			}

			if (!Change.IsDefault) {
				// For example, a Change with a handler gets el, newValue and oldValue appended,
				// matching its ListenerArgument attributes, and is written under the client key
				// change with a converter whose EventName is Change.
				Change.ArgumentList.AddRange(new[]{"el", "newValue", "oldValue"});
				var converter = new AjaxEventJsonConverter {EventName = "Change"};
				writer.WriteValue("change", converter, Change, null, ConfigOwner);
			}

			if (!Focus.IsDefault) {
				Focus.ArgumentList.AddRange(new[]{"el"});
				var converter = new AjaxEventJsonConverter {EventName = "Focus"};
				writer.WriteValue("focus", converter, Focus, null, ConfigOwner);
			}

			if (!Invalid.IsDefault) {
				Invalid.ArgumentList.AddRange(new[]{"el", "msg"});
				var converter = new AjaxEventJsonConverter {EventName = "Invalid"};
				writer.WriteValue("invalid", converter, Invalid, null, ConfigOwner);
			}

			if (!SpecialKey.IsDefault) {
				SpecialKey.ArgumentList.AddRange(new[]{"el", "e"});
				var converter = new AjaxEventJsonConverter {EventName = "SpecialKey"};
				writer.WriteValue("specialkey", converter, SpecialKey, null, ConfigOwner);
			}

			if (!Valid.IsDefault) {
				Valid.ArgumentList.AddRange(new[]{"el"});
				var converter = new AjaxEventJsonConverter {EventName = "Valid"};
				writer.WriteValue("valid", converter, Valid, null, ConfigOwner);
			}
		    if (!DblClick.IsDefault) {
		        DblClick.ArgumentList.AddRange(new[]{"el", "e"});
		        var converter = new AjaxEventJsonConverter {EventName = "DblClick"};
		        writer.WriteValue("dblclick", converter, DblClick, null, ConfigOwner);
		    }
		}

		///<inheritdoc />
		public override object Clone() {
			// Goes through the copy constructor, so the clone gets its own instances of the set
			// Change, Focus and Blur events.
			return new FieldAjaxEvents(this);
		}

		///<inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			// Checks the fields, not the properties, so events never read stay out of the
			// metadata; each set event is wrapped in a nested object under its key, the shape
			// ApplyMetaDataValue steps into with ReadInto and ReadOut.
			base.WriteMetaData(writer);
			if (_change != null) {
				writer.WriteStartObject(ChangePropertyName);
				_change.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_focus != null) {
				writer.WriteStartObject(FocusPropertyName);
				_focus.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_blur != null) {
				writer.WriteStartObject(BlurPropertyName);
				_blur.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion
}
