/*
 * Defines a multi-line text entry control on top of BaseEdit that adds word wrapping,
 * default-toolbar use, scrollbar suppression and server-side Ajax event handlers. Its boolean
 * settings live in ViewState and fall back to protected default fields. The same defaults are
 * passed to both config writers, so written values stay aligned with what the getters report.
 * Design-time metadata is read key by key in ApplyMetaDataValue and written in WriteMetaData with
 * shared short keys, and the Ajax events are nested as a sub-object on both sides. Postbacks aimed
 * at the control come back as the TextChanged event.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.UI.WebControls.Utilities.Json;
using System.Diagnostics.CodeAnalysis;
using Norlelia.Core;

namespace Norlelia.UI.WebControls.Controls
{
	/// <summary>
	/// <para>Represents the MemoEdit multi-line text entry component.</para>
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.MemoEdit")]
	[DesignModeProperty(Name = "DataSource", Position = 14, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", Position = 15, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Required", Position = 18, UsageType = DesignModeUsageType.Serializable)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Serializable)]
	[DefaultEvent("TextChanged")]
	[ValidationProperty("Text")]
	[ControlValueProperty("Text")]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[SupportsEventValidation]
	[DesignModeProperty(Name = "Name", Position = 1, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Caption", Position = 2, UsageType = DesignModeUsageType.Server, ForeignPackageEditMode = ForeignPackageEditMode.LocalizableInOriginPackageOnly)]
	[DesignModeProperty(Name = "Height", Position = 7, DefValue = "100", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Width", Position = 8, DefValue = "300", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Client, MetaPropertyName = AjaxEventsPropertyName)]
	[DefaultProperty("Text")]
	[DesignModeProperty(Name = "CaptionColor", Position = 3, UsageType = DesignModeUsageType.Serializable)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.Serializable)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Client, Position = 5)]
	[DesignModeProperty(Name = "CaptionPosition", Position = 9, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", DefValue = VerticalAlign.Top, Position = 10, UsageType = DesignModeUsageType.Serializable)]
	[DesignModeProperty(Name = "AlignedByCaption", Position = 11, UsageType = DesignModeUsageType.Serializable)]
	[DesignModeProperty(Name = "Margins", Position = 12, UsageType = DesignModeUsageType.Serializable)]
	[DesignModeProperty(Name = "WordWrap", Group = "Behaviour", DefValue = true, Position = 16, UsageType = DesignModeUsageType.Serializable, MetaPropertyName = WordWrapPropertyName)]
	[DesignModeProperty(Name = "Enabled", Position = 17, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", Position = 18, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "UseDefTools", Group = "Behaviour", DefValue = false, Position = 20, UsageType = DesignModeUsageType.Client, MetaPropertyName = UseDefToolsPropertyName)]
	[DesignModeClass(DefProperty = "Caption", UsageType = DesignModeUsageType.Server)]
	[PageDesigner(typeof (PageSchemaBlankControlDesigner))]
	public class MemoEdit : BaseEdit, IEditableTextControl, ITextControl, IPostBackEventHandler
	{
		#region Properies: Protected

		// Value UseDefTools reports when ViewState holds none; the copy constructor,
		// WriteInitialConfig and WriteMetaData all compare against it, so a subclass that changes
		// it changes every one of these together.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultUseDefTools;

		// Fallback for WordWrap, starting as true, so an unset WordWrap reads true; it is used the
		// same way as _defaultUseDefTools by the getter, the copy constructor and both writers.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultWordWrap = true;

		#endregion

		#region Constructors: Public

		public MemoEdit()
		{
			// These 300 by 100 pixel sizes and the top caption alignment match the DefValue
			// entries in the DesignModeProperty attributes on the class.
			_defaultWidth = new Unit(300, UnitType.Pixel);
			_defaultHeight = new Unit(100, UnitType.Pixel);
			_defaultCaptionVerticalAlign = VerticalAlign.Top;
		}

		public MemoEdit(MemoEdit source)
			: base(source)
		{
			_defaultWidth = new Unit(300, UnitType.Pixel);
			_defaultHeight = new Unit(100, UnitType.Pixel);
			_defaultCaptionVerticalAlign = VerticalAlign.Top;
			// Only values that differ from the defaults are copied, so a clone leaves ViewState
			// empty for settings the source never changed; a source with WordWrap false stores
			// false in the clone, while one with true stores nothing and the clone still reads
			// true.
			if (source.WordWrap != _defaultWordWrap)
			{
				WordWrap = source.WordWrap;
			}
			if (source.UseDefTools != _defaultUseDefTools)
			{
				UseDefTools = source.UseDefTools;
			}
			// PreventScrollbars falls back to false, so only a true value needs copying.
			if (source.PreventScrollbars)
			{
				PreventScrollbars = source.PreventScrollbars;
			}
			// The backing field is checked rather than the property, because reading AjaxEvents on
			// the source would create an empty instance; existing events are copied into a new
			// TextEditAjaxEvents through the private setter.
			if (source._ajaxEvents != null)
			{
				AjaxEvents = new TextEditAjaxEvents(source.AjaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName
		{
			get { return "memoedit"; }
		}

		// Keys shared by ApplyMetaDataValue, WriteMetaData and the MetaPropertyName of the
		// matching DesignModeProperty attributes; changing one means metadata written under the
		// old key is no longer read back.
		private const string WordWrapPropertyName = "BF1";
		private const string UseDefToolsPropertyName = "BF2";
		private const string AjaxEventsPropertyName = "BF3";

		private TextEditAjaxEvents _ajaxEvents;

		/// <summary>
		/// Server-side Ajax Event Handlers
		/// </summary>
		[Description("Server-side Ajax EventHandlers")]
		[ViewStateMember]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public virtual TextEditAjaxEvents AjaxEvents
		{
			// Created on first read and bound to this control; if view state tracking has already
			// started, tracking is turned on for the new object so that later changes to it are
			// saved.
			get
			{
				if (_ajaxEvents == null)
				{
					_ajaxEvents = new TextEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState)
					{
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Only the copy constructor assigns this, reattaching the copied events to this
			// control as parent and owner; a null value would throw on the ParentControl
			// assignment.
			private set
			{
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState)
				{
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		/// <summary>
		/// Определяет, что поле использует основную панель инструментов
		/// </summary>
		[DefaultValue(false)]
		public virtual bool UseDefTools
		{
			get
			{
				// A stored value wins even when it equals the default, so explicitly setting false
				// still puts the key into ViewState.
				object serverValue = ViewState["UseDefTools"];
				if (serverValue != null)
				{
					return (bool)serverValue;
				}
				return _defaultUseDefTools;
			}
			set
			{
				ViewState["UseDefTools"] = value;
			}
		}

		/// <summary>
		/// true to allow long lines to wrap on to the next line (equivalent to setting white-space: pre-wrap, defaults to true when not set).
		/// </summary>
		[DefaultValue(true)]
		public virtual bool WordWrap
		{
			get
			{
				object serverValue = ViewState["WordWrap"];
				if (serverValue != null)
				{
					return (bool)serverValue;
				}
				return _defaultWordWrap;
			}
			set
			{
				ViewState["WordWrap"] = value;
			}
		}

		/// <summary>
		/// true to prevent scrollbars from appearing regardless of how much text is in the field (equivalent to setting overflow: hidden, defaults to false).
		/// </summary>
		[DefaultValue(false)]
		[Description("True to prevent scrollbars from appearing regardless of how much text is in the field (equivalent to setting overflow: hidden, defaults to false).")]
		public virtual bool PreventScrollbars
		{
			get
			{
				// There is no default field here: an absent entry and a stored false both read as
				// false.
				object serverValue = ViewState["PreventScrollbars"];
				return serverValue != null && (bool)serverValue;
			}
			set
			{
				ViewState["PreventScrollbars"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void OnBeforeClientInit(Observable sender)
		{
			base.OnBeforeClientInit(sender);
			// Null or empty Text is skipped, so SetValue runs only when there is text to show.
			if (!string.IsNullOrEmpty(Text))
			{
				SetValue(Text);
			}
		}

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			// The base runs first for every name; the switch then picks out this control's three
			// keys and ignores all others.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName)
			{
				case WordWrapPropertyName:
					WordWrap = reader.GetBoolValue();
					break;
				case UseDefToolsPropertyName:
					UseDefTools = reader.GetBoolValue();
					break;
				case AjaxEventsPropertyName:
					// ReadInto and ReadOut bracket the nested object that WriteMetaData opens with
					// WriteStartObject and closes with WriteFinishObject, returning the reader to
					// the outer level afterwards.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues()
		{
			base.CompleteApplyingMetaDataValues();
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// Each value is written together with the same default that its getter falls back to.
			writer.WriteValue("useDefTools", UseDefTools, _defaultUseDefTools);
			writer.WriteValue("wordWrap", WordWrap, _defaultWordWrap);
			writer.WriteValue("preventScrollbars", PreventScrollbars, false);
		}

		public override object Clone()
		{
			// Cloning goes through the copy constructor, so only non-default settings and Ajax
			// events that already exist are carried over.
			return new MemoEdit(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(WordWrapPropertyName, WordWrap, _defaultWordWrap);
			writer.WriteValue(UseDefToolsPropertyName, UseDefTools, _defaultUseDefTools);
			if (AjaxEvents != null)
			{
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		// The event argument is ignored: any postback event aimed at this control raises
		// TextChanged.
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			OnTextChanged(EventArgs.Empty);
		}

		#endregion

		// Single static key under which TextChanged handlers are kept in the control's Events
		// list; only its identity matters.
		private static readonly object _eventTextChanged = new object();

		public event EventHandler TextChanged {
			add { Events.AddHandler(_eventTextChanged, value); }
			remove { Events.RemoveHandler(_eventTextChanged, value); }
		}

		protected virtual void OnTextChanged(EventArgs e) {
			(Events[_eventTextChanged] as EventHandler)?.Invoke(this, e);
		}
	}
}
