namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	#region Namespaces::System

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	#endregion

	#region Namespaces::Norlelia

	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#endregion

	/// <summary>
	/// The AjaxEvents of the MessagePanel.
	/// </summary>
	[DesignModeEvent(Name = "LinkClick", Group = "Action", Position = 1, UsageType = DesignModeUsageType.Client, MetaPropertyName = LinkClickPropertyName)]
	public class MessagePanelAjaxEvents : LayoutControlAjaxEvents
	{
		#region Constants: Private

		/// <summary>
		/// Key under which LinkClick is stored in the metadata. It must match between WriteMetaData
		/// and ApplyMetaDataValue.
		/// </summary>
		private const string LinkClickPropertyName = "GP1";

		#endregion

		#region Fields: Private

		private ComponentAjaxEvent _bodyResize;

		private ComponentAjaxEvent _messageChange;

		private ComponentAjaxEvent _titleChange;

		private ComponentAjaxEvent _linkClick;

		#endregion

		#region Constructors: Public

		public MessagePanelAjaxEvents(WebControl parentControl)
			: base(parentControl) {
		}

		/// <summary>
		/// Only LinkClick is copied here, and only if the source had created it, so an unused event
		/// stays null in the clone. The copy is re-parented so it reports to this collection, not
		/// to the source.
		/// </summary>
		public MessagePanelAjaxEvents(MessagePanelAjaxEvents source)
			: base(source) {
			if (source._linkClick != null) {
				_linkClick = new ComponentAjaxEvent(source.LinkClick);
				_linkClick.ParentAjaxEvents = this;
			}
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Fires after the Panel has been resized.
		/// </summary>
		[ListenerArgument(0, "el", typeof(MessagePanel), "The Panel which has been resized.")]
		[ListenerArgument(1, "width", typeof(int), "The Panel's new width.")]
		[ListenerArgument(2, "height", typeof(int), "The Panel's new height.")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires after the Panel has been resized.")]
		public virtual ComponentAjaxEvent BodyResize {
			get {
				if (_bodyResize == null) {
					_bodyResize = new ComponentAjaxEvent(this);
				}
				return _bodyResize;
			}
		}

		/// <summary>
		/// Fires after the MessagePanel text has been set or changed.
		/// </summary>
		[ListenerArgument(0, "el", typeof(MessagePanel), "The MessagePanel which has had its message changed.")]
		[ListenerArgument(1, "text", typeof(string), "new text.")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires after the MessagePanel text has been set or changed.")]
		public virtual ComponentAjaxEvent MessageChange {
			get {
				if (_messageChange == null) {
					_messageChange = new ComponentAjaxEvent(this);
				}
				return _messageChange;
			}
		}

		/// <summary>
		/// Fires after the MessagePanel title has been set or changed.
		/// </summary>
		[ListenerArgument(0, "el", typeof(MessagePanel), "The MessagePanel which has had its title changed.")]
		[ListenerArgument(1, "title", typeof(string), "new text.")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires after the MessagePanel title has been set or changed.")]
		public virtual ComponentAjaxEvent TitleChange {
			get {
				if (_titleChange == null) {
					_titleChange = new ComponentAjaxEvent(this);
				}
				return _titleChange;
			}
		}

		[ListenerArgument(0, "el", typeof(MessagePanel))]
		[ListenerArgument(1, "id", typeof(string))]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent LinkClick {
			get {
				if (_linkClick == null) {
					_linkClick = new ComponentAjaxEvent(this);
				}
				return _linkClick;
			}
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// ReadInto and ReadOut enclose the nested object that WriteMetaData opens with
		/// WriteStartObject. Dropping either call leaves the reader at the wrong level for the keys
		/// that follow.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case LinkClickPropertyName:
					reader.ReadInto();
					LinkClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Sets the parent again once all values are read, so a LinkClick created while reading
		/// points at this collection.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			if (_linkClick != null) {
				_linkClick.ParentAjaxEvents = this;
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Events with no handlers (IsDefault) are left out of the client config. The argument
		/// names must follow the order of the ListenerArgument attributes, because handlers receive
		/// values by position.
		/// </summary>
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!BodyResize.IsDefault) {
				BodyResize.ArgumentList.AddRange(new[] {
					"el",
					"width",
					"height"
				});
				var ajaxEventConverter = new AjaxEventJsonConverter {
					EventName = "BodyResize"
				};
				writer.WriteValue("bodyresize", ajaxEventConverter, BodyResize, null, ConfigOwner);
			}
			if (!MessageChange.IsDefault) {
				MessageChange.ArgumentList.AddRange(new[] {
					"el",
					"text"
				});
				var ajaxEventConverter = new AjaxEventJsonConverter {
					EventName = "MessageChange"
				};
				writer.WriteValue("messagechange", ajaxEventConverter, MessageChange, null, ConfigOwner);
			}
			if (!TitleChange.IsDefault) {
				TitleChange.ArgumentList.AddRange(new[] {
					"el",
					"title"
				});
				var ajaxEventConverter = new AjaxEventJsonConverter {
					EventName = "TitleChange"
				};
				writer.WriteValue("titlechange", ajaxEventConverter, TitleChange, null, ConfigOwner);
			}
			if (!LinkClick.IsDefault) {
				LinkClick.ArgumentList.AddRange(new[] {
					"el",
					"id"
				});
				var ajaxEventConverter = new AjaxEventJsonConverter {
					EventName = "LinkClick"
				};
				writer.WriteValue("linkclick", ajaxEventConverter, LinkClick, null, ConfigOwner);
			}
		}

		/// <summary>
		/// Uses the field, not the property, so an unread LinkClick is not created just to be
		/// written.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			if (_linkClick != null) {
				writer.WriteStartObject(LinkClickPropertyName);
				_linkClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public override object Clone() {
			return new MessagePanelAjaxEvents(this);
		}
		#endregion
	}

	/// <summary>
	/// The Message Panel is a specially styled element for displaying system messages.
	/// The MessagePanel class provides an easy way to show feedback to your users. 
	/// The Message Panel can contain a title, descriptive text and status indicator image. 
	/// The Message Panel can fill the space of its container, but more commonly,
	/// will be left at its default width and height.
	/// </summary>
	[ToolboxData("<{0}:MessagePanel runat=\"server\" MessageType=\"Warning\" Title=\"\" Text=\"\"></{0}:MessagePanel>")]
	[InstanceOf(ClassName = "Norlelia.MessagePanel")]
	[DesignModeProperty(Name = "Width", Position = 2, UsageType = DesignModeUsageType.Client, Group = "Layout", DefValue = "400")]
	[DesignModeProperty(Name = "Margins", Position = 1, UsageType = DesignModeUsageType.Server, Group = "Layout")]
	[DesignModeProperty(Name = "ContentLeftOffset", Position = 1, UsageType = DesignModeUsageType.Server, Group = "Appearance")]
	[DesignModeProperty(Name = "Hidden", Position = 5, UsageType = DesignModeUsageType.Client)]
	[DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AlignedByCaption", UsageType = DesignModeUsageType.Design)]
	[DesignModeProperty(Name = "Caption", Position = 2, UsageType = DesignModeUsageType.Design,
		ForeignPackageEditMode = ForeignPackageEditMode.ChildPackage)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", UsageType = DesignModeUsageType.Design)]
	[DesignModeProperty(Name = "CaptionNumber", UsageType = DesignModeUsageType.Design)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Design)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Design, MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "Edges", Position = 4, UsageType = DesignModeUsageType.Client, 
		ClientScriptFormat = "{0}.setEdges({1});", Group = "Layout", FormatType = DesignModePropertyScriptFormatType.AsString,
		Editor = "xtype=frameedit")]
	public class MessagePanel : LayoutControl
	{
		#region Constants: Private

		// These keys name the values in the stored designer metadata. Reading and writing use the
		// same constant, so renaming one makes metadata saved earlier unreadable.
		private const string AjaxEventsPropertyName = "DP1";

		private const string EdgesPropertyName = "DP2";

		private const string ContentLeftOffsetPropertyName = "DP3";
		#endregion

		#region Fields: Private

		[CLSCompliant(false)]
		// ReSharper disable once InconsistentNaming
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultEdges = String.Empty;
		[CLSCompliant(false)]
		// ReSharper disable once InconsistentNaming
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Unit _defaultContentLeftOffset = Unit.Empty;

		private Collection<string> _messages;
		private LinkConfigCollection _links;
		private MessagePanelAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		// A width of 400 matches the DefValue given for Width in the designer attributes.
		public MessagePanel() {
			StringLists.Add("Norlelia.UI.WebControls.MessagePanel");
			_defaultWidth = new Unit(400);
			_defaultContentLeftOffset = Unit.Empty;
		}

		// Only values that differ from the defaults are copied, so the clone's ViewState holds
		// entries only for settings that were set. The default fields are already set by their
		// initializers when this runs.
		public MessagePanel(MessagePanel source)
			: base(source) {
			_defaultWidth = new Unit(400);
			if (source.ContentLeftOffset != _defaultContentLeftOffset) {
				ContentLeftOffset = source.ContentLeftOffset;
			}
			if (source.Edges != _defaultEdges) {
				Edges = source.Edges;
			}
			if (source._ajaxEvents != null) {
				AjaxEvents = new MessagePanelAjaxEvents(source._ajaxEvents);
			}
		}
		#endregion

		#region Properties: Private

		// Server-side list of message ids, created on first use.
		private Collection<string> Messages {
			get {
				if (_messages == null) {
					_messages = new Collection<string>();
				}
				return _messages;
			}
		}
		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "messagepanel";
			}
		}

		/// <summary>
		/// The height of the message panel.
		/// </summary>
		public override Unit Height {
			// The height always comes from the default; the panel does not take a height of its
			// own.
			get {
				return _defaultHeight;
			}
		}

		// Caption settings are hidden from the property grid and always return their defaults.
		[Browsable(false)]
		public override VerticalAlign CaptionVerticalAlign {
			get {
				return _defaultCaptionVerticalAlign;
			}
		}

		[Browsable(false)]
		public override LocalizableString Caption {
			get {
				return LocalizableString.Empty;
			}
		}

		[Browsable(false)]
		public override string CaptionNumber {
			get {
				return _defaultCaptionNumber;
			}
		}

		[Browsable(false)]
		public override Color CaptionColor {
			get {
				return _defaultCaptionColor;
			}
		}

		[Browsable(false)]
		public override bool AlignedByCaption {
			get {
				return _defaultAlignedByCaption;
			}
		}

		/// <summary>
		/// The base CSS class to apply to this message panel's element (defaults to 'x-message-panel').
		/// </summary>
		[CssClassProperty]
		[NotifyParentProperty(true)]
		[Description("The base CSS class to apply to this message panel's element (defaults to 'x-message-panel').")]
		[DefaultValue("")]
		public virtual string BaseCls {
			get {
				// Returns an empty string when unset; WriteInitialConfig then omits baseCls.
				return (string)(ViewState["BaseCls"] ?? String.Empty);
			}
			set {
				ViewState["BaseCls"] = value;
			}
		}

		/// <summary>
		/// An HTML fragment, or a DomHelper specification to use as the panel's body content (defaults to '').
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue("")]
		[AjaxEventUpdate(MethodName = "Update")]
		[Description("An HTML fragment, or a DomHelper specification to use as the panel's body content (defaults to '').")]
		public virtual string Html {
			get {
				return (string)(ViewState["Html"] ?? String.Empty);
			}
			set {
				ViewState["Html"] = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(typeof(Unit), "0")]
		public virtual Unit ContentLeftOffset {
			get {
				// Falls back to the default only when nothing is stored in ViewState.
				var value = ViewState["ContentLeftOffset"];
				if (value != null) {
					return (Unit)ViewState["ContentLeftOffset"];
				}
				return _defaultContentLeftOffset;
			}
			set {
				ViewState["ContentLeftOffset"] = value;
			}
		}

		[DefaultValue("")]
		public string Edges {
			get {
				// A stored null returns the default edges.
				var result = (string)ViewState["Edges"];
				return result ?? _defaultEdges;
			}
			set {
				ViewState["Edges"] = value;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		[DefaultValue(null)]
		public LinkConfigCollection Links {
			get {
				if (_links == null) {
					_links = new LinkConfigCollection {
						Owner = this
					};
				}
				return _links;
			}
		}


		/// <summary>
		/// Server-side Ajax EventHandlers
		/// </summary>
		[NotifyParentProperty(true)]
		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Server-side Ajax EventHandlers")]
		public MessagePanelAjaxEvents AjaxEvents {
			// Created on first read. If ViewState tracking has already started, it is turned on
			// here too, so later changes are saved.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new MessagePanelAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}
		#endregion

		#region Methods: Protected

		// Same keys as WriteMetaData. ContentLeftOffset is read with the same unit converter it
		// was written with.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case EdgesPropertyName:
					Edges = reader.GetStringValue();
					break;
				case ContentLeftOffsetPropertyName:
					ContentLeftOffset = (Unit)reader.GetValue(PageUIUnitConverter);
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}
		#endregion

		#region Methods: Public

		// Values equal to their defaults are omitted. Links are always written, since the
		// comparison value is null.
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("baseCls", BaseCls, String.Empty);
			writer.WriteValue("html", Html, String.Empty);
			writer.WriteValue("contentLeftOffset", ContentLeftOffset, _defaultContentLeftOffset);
			writer.WriteValue("edges", Edges, _defaultEdges);
			writer.WriteValue("linksCfg", new LinkConfigCollectionJsonConverter(), Links,
				null);
		}

		public override object Clone() {
			return new MessagePanel(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ContentLeftOffsetPropertyName, PageUIUnitConverter, ContentLeftOffset, _defaultContentLeftOffset);
			writer.WriteValue(EdgesPropertyName, Edges, _defaultEdges);
			// Reading AjaxEvents creates it when absent, so this block is written even when no
			// events were configured.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Generic method to add a system message.
		/// </summary>
		/// <param name="id">Id of the message</param>
		/// <param name="title">Title of the message panel</param>
		/// <param name="text">Text of the message panel</param>
		/// <param name="messageType">MessageType of the message panel. 
		/// Determines the visual appearance of the message. MessageType is enumeration.</param>
		/// <param name="closable">Can the message panel be closed</param>
		/// <param name="showIcon">Show icon in the left of the message panel</param>
		public void AddMessage(string id, string title, string text, MessageType messageType, bool closable = true,
			bool showIcon = true) {
			// A null or empty id is sent to the client but not tracked, so HasMessage and Remove
			// cannot find it. A repeated id is tracked once per call.
			if (!String.IsNullOrEmpty(id)) {
				Messages.Add(id);
			}
			// Each argument is JSON-serialized so strings arrive quoted and escaped. The message
			// type is sent by its enum name, for example "Warning".
			const string script = "{0}.addMessage({1},{2},{3},{4},{5},{6});";
			ScriptManager.AddScript(script,
				ClientID,
				Json.Serialize(id),
				Json.Serialize(title),
				Json.Serialize(text),
				Json.Serialize(messageType.ToString()),
				Json.Serialize(closable),
				Json.Serialize(showIcon));
		}

		/// <summary>
		/// Generic method to add a system message.
		/// </summary>
		/// <param name="title">Title of the message</param>
		/// <param name="text">Text of the message</param>
		/// <param name="messageType">MessageType of the message panel. 
		/// Determines the visual appearance of the message. MessageType is enumeration.</param>
		/// <param name="closable">Can the message panel be closed</param>
		/// <param name="showIcon">Show icon in the left of the message panel</param>
		public void AddMessage(string title, string text, MessageType messageType, bool closable = true, bool showIcon = true) {
			// Uses an empty id, so messages added through this overload are not tracked.
			AddMessage(String.Empty, title, text, messageType, closable, showIcon);
		}

		/// <summary>
		/// Method to add a system message. Use default MessageType - Info.
		/// </summary>
		/// <param name="id">Id of the message</param>
		/// <param name="title">Title of the message panel</param>
		/// <param name="text">Text of the message panel</param>
		/// <param name="closable">Can the message panel be closed</param>
		/// <param name="showIcon">Show icon in the left of the message panel</param>
		public void AddMessage(string id, string title, string text, bool closable = true, bool showIcon = true) {
			AddMessage(id, title, text, MessageType.Info, closable, showIcon);
		}
		/// <summary>
		/// Method to add a system message. Use default MessageType - Info.
		/// </summary>
		/// <param name="title">Title of the message</param>
		/// <param name="text">Text of the message</param>
		/// <param name="closable">Can the message panel be closed</param>
		/// <param name="showIcon">Show icon in the left of the message panel</param>
		public void AddMessage(string title, string text, bool closable = true, bool showIcon = true) {
			// Uses an empty id and MessageType.Info, so these messages are not tracked.
			AddMessage(String.Empty, title, text, closable, showIcon);
		}

		/// <summary>
		/// Method to delete all message panels in this panel messages.
		/// </summary>
		public void Clear() {
			// Empties the tracked ids and queues the client clear together, so HasMessage matches
			// the script just sent.
			Messages.Clear();
			const string script = "{0}.clear();";
			ScriptManager.AddScript(script, ClientID);
		}

		/// <summary>
		/// Method to delete messages with certain id in this panel messages.
		/// </summary>
		public void Remove(string id) {
			// Collection.Remove drops only the first matching id. An id added twice still reports
			// true from HasMessage after one Remove. The client script is queued even when the id
			// was never tracked.
			Messages.Remove(id);
			const string script = "{0}.remove({1});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(id));
		}

		/// <summary>
		/// Method to find out if message with certain id already exists in this panel.
		/// </summary>
		public bool HasMessage(string id) {
			// Reflects only AddMessage, Remove and Clear calls on this instance. It is a plain
			// field, not ViewState, and does not see messages closed on the client.
			return Messages.Contains(id);
		}

		#endregion
	}


}
