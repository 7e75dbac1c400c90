/*
 * Holds the client-side Change, Focus, Blur and DblClick event definitions of a composite control.
 * Each event object is created on the first read of its property. The copy constructor,
 * WriteMetaData and CompleteApplyingMetaDataValues act only on events that already exist. Change,
 * Focus and Blur round-trip through metadata as nested objects under short keys.
 * WriteInitialConfig sends every non-default event, DblClick included, to the client config,
 * together with the listener argument names that event receives.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

#endregion

namespace Norlelia.UI.WebControls.Controls
{
    /// <summary>
    /// Содержит информацию о переопределенных в составном контроле событиях AJAX.
    /// </summary>
    [DesignModeClass(DefEvent = "Change")]    
    [DesignModeEvent("Change", Group = "Action", Position = 1, UsageType = DesignModeUsageType.Server, MetaPropertyName = ChangePropertyName)]
    [DesignModeEvent("Focus", Group = "Action", Position = 2, UsageType = DesignModeUsageType.Advanced, MetaPropertyName = FocusPropertyName)]
    [DesignModeEvent("Blur", Group = "Action", Position = 3, UsageType = DesignModeUsageType.Advanced, MetaPropertyName = BlurPropertyName)]
    public class CompositeLayoutControlAjaxEvents : LayoutControlAjaxEvents
    {
        #region Constants: Private

        /// <summary>
        /// Short metadata keys for the nested event objects; ApplyMetaDataValue and WriteMetaData
        /// must agree on them.
        /// </summary>
        private const string ChangePropertyName = "CW1";
        private const string FocusPropertyName = "CW2";
        private const string BlurPropertyName = "CW3";

        #endregion

        #region Fields: Private

		/// <summary>
		/// Null until its property is first read, or until the field is filled by the copy
		/// constructor or by reading metadata.
		/// </summary>
		private ComponentAjaxEvent _change;
		private ComponentAjaxEvent _focus;
        private ComponentAjaxEvent _blur;
        private ComponentAjaxEvent _dblClick;

		#endregion

		#region Constructors: Public

        public CompositeLayoutControlAjaxEvents(WebControl parentControl): base(parentControl)
		{
		}

        /// <summary>
        /// Each event the source has created is copied through ComponentAjaxEvent's copy
        /// constructor and given this instance as its parent. The copy therefore holds new event
        /// objects, not the source's. Events the source never created stay null.
        /// </summary>
        public CompositeLayoutControlAjaxEvents(CompositeLayoutControlAjaxEvents source): base(source)
		{
			if (source._change != null)
			{
				_change = new ComponentAjaxEvent(source.Change);
				_change.ParentAjaxEvents = this;
			}
			if (source._focus != null)
			{
				_focus = new ComponentAjaxEvent(source.Focus);
				_focus.ParentAjaxEvents = this;
			}
            if (source._blur != null)
            {
                _blur = new ComponentAjaxEvent(source.Blur);
                _blur.ParentAjaxEvents = this;
            }
            if (source._dblClick != null)
            {
                _dblClick = new ComponentAjaxEvent(source.DblClick);
                _dblClick.ParentAjaxEvents = this;
            }
        }

		#endregion

		#region Properties: Public

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[ListenerArgument(1, "newValue", typeof(object), "The new value")]
		[ListenerArgument(2, "oldValue", typeof(object), "The original value")]
		public virtual ComponentAjaxEvent Change
		{
			get
			{
				// The event is created with this instance on the first read, so the getter never
				// returns null.
				if (_change == null)
				{
					_change = new ComponentAjaxEvent(this);
				}
				return _change;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		public virtual ComponentAjaxEvent Focus
		{
			get
			{
				if (_focus == null)
				{
					_focus = new ComponentAjaxEvent(this);
				}
				return _focus;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "el", typeof(Field), "this")]
		public virtual ComponentAjaxEvent Blur
		{
			get
			{
				if (_blur == null)
				{
					_blur = new ComponentAjaxEvent(this);
				}
				return _blur;
			}
		}

        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ListenerArgument(0, "el", typeof(Field), "this")]
        [ListenerArgument(1, "e", typeof(object), "The event object")]
        public virtual ComponentAjaxEvent DblClick
        {
            get
            {
                if (_dblClick == null)
                {
                    _dblClick = new ComponentAjaxEvent(this);
                }
                return _dblClick;
            }
        }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			// For an event key, ReadInto steps into the nested object, the event reads its own
			// fields, and ReadOut steps back out. Going through the property creates the event if
			// it does not exist yet.
			switch (reader.CurrentName)
			{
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

		/// <summary>
		/// After all values are applied, makes this instance the parent of each event that has been
		/// created.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues()
		{
			if (_change != null)
			{
				_change.ParentAjaxEvents = this;
			}
			if (_focus != null)
			{
				_focus.ParentAjaxEvents = this;
			}
            if (_blur != null)
            {
                _blur.ParentAjaxEvents = this;
            }
        }

		/// <summary>
		/// Возвращает список аргументов события изменения значения.
		/// </summary>
		protected virtual string[] GetChangeEventArguments()
		{
			// These names match the ListenerArgument attributes on Change. Subclasses such as
			// MultiCurrencyEditAjaxEvents return a longer list.
			return new[] {"el", "newValue", "oldValue"};
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Only events that differ from their default reach the client config.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{		
            base.WriteInitialConfig(writer, owner);
			// Reading Change through its getter creates the event if it was never set. After this
			// call, WriteMetaData will find _change set and write it.
			if (!Change.IsDefault)
			{
				// The argument names are added to the event's list before it is written. They
				// match the ListenerArgument attributes on the Change property.
				Change.ArgumentList.AddRange(GetChangeEventArguments());
                var converter = new AjaxEventJsonConverter { EventName = "Change" };
				writer.WriteValue("change", converter, Change, null, ConfigOwner);
			}
			if (!Focus.IsDefault)
			{
				Focus.ArgumentList.AddRange(new[] { "el" });
                var converter = new AjaxEventJsonConverter { EventName = "Focus" };
				writer.WriteValue("focus", converter, Focus, null, ConfigOwner);
			}
            if (!Blur.IsDefault)
            {
                // Blur and Focus each receive only "el", matching their single ListenerArgument
                // attribute.
                Blur.ArgumentList.AddRange(new[] {"el"});
                var converter = new AjaxEventJsonConverter {EventName = "Blur"};
                writer.WriteValue("blur", converter, Blur, null, ConfigOwner);
            }
            if (!DblClick.IsDefault)
            {
                DblClick.ArgumentList.AddRange(new[] { "el", "e" });
                var converter = new AjaxEventJsonConverter { EventName = "DblClick" };
                // The client key is all lowercase "dblclick", unlike the camel-case pattern of the
                // other keys.
                writer.WriteValue("dblclick", converter, DblClick, null, ConfigOwner);
            }
		}

		public override object Clone()
		{
			// Goes through the copy constructor, so only events that already exist are cloned,
			// each with the new instance as its parent.
			return new CompositeLayoutControlAjaxEvents(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// Each created event becomes a nested object under its key, which is the shape
			// ApplyMetaDataValue reads back with ReadInto and ReadOut. An event that was never
			// created writes nothing.
			if (_change != null)
			{
				writer.WriteStartObject(ChangePropertyName);
				_change.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_focus != null)
			{
				writer.WriteStartObject(FocusPropertyName);
				_focus.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_blur != null)
			{
				writer.WriteStartObject(BlurPropertyName);
				_blur.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}
}
