/*
 * Defines a server-side label control and its event set. The label keeps its caption options in
 * ViewState and serializes them in two ways: WriteInitialConfig emits the client configuration,
 * while WriteMetaData and ApplyMetaDataValue write and read a keyed metadata form. The label owns
 * one LabelAjaxEvents instance, built lazily by the AjaxEvents getter or copied by the copy
 * constructor. Either way it is attached through InitOwners, and it starts ViewState tracking if
 * the label is already tracking. LabelAjaxEvents adds a single LinkClick event, stored under its
 * own metadata key and sent to the client only when not in its default state.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	#region Class: LabelAjaxEvents

	/// <summary>
	/// Ties the designer-visible LinkClick event to the same metadata key that ApplyMetaDataValue
	/// and WriteMetaData use.
	/// </summary>
	[DesignModeEvent(
		Name = "LinkClick",
		Group = "Action",
		MetaPropertyName = LinkClickPropertyName,
		UsageType = DesignModeUsageType.All)
	]
	public class LabelAjaxEvents : LayoutControlAjaxEvents
	{
		#region Constants: Private

		/// <summary>
		/// Key under which LinkClick is written and read back, so stored metadata must carry this
		/// exact key for the switch in ApplyMetaDataValue to match it.
		/// </summary>
		private const string LinkClickPropertyName = "CX1";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Stays null until LinkClick is first read or copied, which lets WriteMetaData and the
		/// copy constructor skip an event nobody touched.
		/// </summary>
		private ComponentAjaxEvent _linkClick;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Fires when a link is clicked
		/// </summary>
		[ListenerArgument(0, "el", typeof(MessagePanel))]
		[ListenerArgument(1, "id", typeof(string))]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent LinkClick {
			get {
				// Created on first access with this event set as owner, so any read, including the
				// one in WriteInitialConfig, leaves the field non-null.
				return _linkClick ?? (_linkClick = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Constructors: Public

		public LabelAjaxEvents(WebControl parentControl)
			: base(parentControl) {}

		/// <summary>
		/// Duplicates LinkClick only if the source had created it, and points the copy's
		/// ParentAjaxEvents at the new set instead of the source.
		/// </summary>
		public LabelAjaxEvents(LabelAjaxEvents source)
			: base(source) {
			if (source._linkClick != null) {
				_linkClick = new ComponentAjaxEvent(source.LinkClick) {ParentAjaxEvents = this};
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Called once per metadata entry. The base handles its own keys first. A LinkClick key
		/// steps into the nested object, lets the event read itself, then steps back out so the
		/// reader sits at the next entry. Other keys have no effect here.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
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
		/// Runs after all entries are applied and re-attaches an event that was read back to this
		/// set.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues()
		{
			if (_linkClick != null) {
				LinkClick.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// LinkClick is emitted as "linkclick" only when IsDefault is false. Its client argument
		/// names el and id are appended first, in the index order given by its ListenerArgument
		/// attributes.
		/// </summary>
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			if (LinkClick.IsDefault == false) {
				LinkClick.ArgumentList.AddRange(new string [] {"el", "id"});
				var converter = new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
					EventName = "LinkClick"
				};
				writer.WriteValue("linkclick", converter, LinkClick, null, ConfigOwner);
			}
		}

		public override object Clone() {
			return new LabelAjaxEvents(this);
		}

		/// <summary>
		/// Writes the nested object only when the field exists, under the key ApplyMetaDataValue
		/// looks for.
		/// </summary>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			if (_linkClick != null) {
				writer.WriteStartObject(LinkClickPropertyName);
				_linkClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

	#endregion

	#region Class: Label

	// The DisplayStyle and AjaxEvents designer properties point at the same metadata keys as the
	// private constants below.
	[DesignModeProperty(
		Name = "DisplayStyle",
		Position = 2,
		Group = "Appearance",
		FormatType = DesignModePropertyScriptFormatType.ContainerStyle,
		DefValue = LabelDisplayStyle.Label,
		MetaPropertyName = DisplayStylePropertyName,
		UsageType = DesignModeUsageType.Server)
	]
	[DesignModeProperty(
		Name = "AjaxEvents",
		UsageType = DesignModeUsageType.All,
		MetaPropertyName = AjaxEventsPropertyName)
	]
	[SupportsEventValidation] [PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[InstanceOf(ClassName = "Norlelia.Label")]
	[DesignModeClass(UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(
		Name = "Caption",
		ForeignPackageEditMode = ForeignPackageEditMode.Text,
		UsageType = DesignModeUsageType.None)
	]
	[DesignModeProperty(Name = "Width", Position = 6, UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Margins", Position = 7, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionNumber", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", Position = 9, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Height", Position = 5, UsageType = DesignModeUsageType.All)]
	[DesignModeProperty(Name = "Enabled", Position = 8, UsageType = DesignModeUsageType.All)]
	[PersistChildren(false)]
	[ContainerStyle("display:inline;")]
	[DesignModeProperty(
		Name = "CaptionVerticalAlign",
		UsageType = DesignModeUsageType.All,
		DefValue = VerticalAlign.NotSet)]
	public class Label : LayoutControl
	{

		#region Constants: Private

		// Keys matched in ApplyMetaDataValue and written in WriteMetaData.
		private const string AjaxEventsPropertyName = "DK1";
		private const string DisplayStylePropertyName = "DK2";

		#endregion

		#region Fields: Public

		/// <summary>
		/// Стиль отображения по умолчанию
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected LabelDisplayStyle _defaultDisplayStyle;

		#endregion

		private LinkConfigCollection _links;

		#region Fields: Private

		private LabelAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		public Label() {}

		// DisplayStyle is copied only when it differs from this instance's default, so an
		// unchanged style leaves no ViewState entry. The event set is deep-copied only if the
		// source had one.
		public Label(Label source) : base(source) {
			if (source.DisplayStyle != _defaultDisplayStyle) {
				DisplayStyle = source.DisplayStyle;
			}
			if (source._ajaxEvents != null) {
				AjaxEvents = new LabelAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get { return "label"; }
		}

		/// <summary>
		/// Vertical align of the label caption.
		/// </summary>
		[DefaultValue(VerticalAlign.NotSet)] public override VerticalAlign CaptionVerticalAlign {
			get { return base.CaptionVerticalAlign; }
			set { base.CaptionVerticalAlign = value; }
		}

		/// <summary>
		/// Specifies identifier of the associated input control.
		/// </summary>
		[DefaultValue("")]
		public virtual string ForID {
			get {
				// A missing or null entry reads back as an empty string.
				var value = (string)ViewState["ForID"];
				return value ?? string.Empty;
			}
			set {
				ViewState["ForID"] = value;
			}
		}

		/// <summary>
		/// Specifies whether caption is bold.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool Bold {
			get {
				var value = ViewState["Bold"];
				// No stored entry reads as false.
				return (value != null) && ((bool)value);
			}
			set {
				ViewState["Bold"] = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Коллекция ссылок, вставляемых в содержание <see cref="Label"/>
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		public LinkConfigCollection Links
		{
			get
			{
				// Built once, on first read, with Owner pointing at this label.
				return _links ?? (_links = new LinkConfigCollection
				{
					Owner = this,
				});
			}
		}

		/// <summary>
		/// Server-side AjaxEventHandlers
		/// </summary>
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public LabelAjaxEvents AjaxEvents {
			get {
				// First read builds the event set and wires it to this label. If ViewState
				// tracking has already begun, tracking starts on the new set too, so later changes
				// to it are saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new LabelAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor. It repeats for a copied set the parent, owner and
			// tracking setup that the getter does for a new one.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		/// <summary>
		/// Стиль отображения компонента. Перечисление DisplayStyle.
		/// </summary>
		[DefaultValue(LabelDisplayStyle.Label)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public LabelDisplayStyle DisplayStyle {
			get {
				object value = ViewState["DisplayStyle"];
				// Without a stored value the style falls back to _defaultDisplayStyle.
				return (value == null) ? _defaultDisplayStyle : (LabelDisplayStyle)value;
			}
			set {
				ViewState["DisplayStyle"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		// The events key is read as a nested object through AjaxEvents, which creates the set if
		// needed. The style key is parsed as a LabelDisplayStyle value.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case DisplayStylePropertyName:
					DisplayStyle = reader.GetEnumValue<LabelDisplayStyle>();
					break;
			}
		}

		#endregion

		#region Methods: Protected

		// Each scalar is paired with the value its getter falls back to, and displayStyle goes
		// through the lower-casing writer.
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("forId", ForID, string.Empty);
			writer.WriteValue("bold", Bold, false);
			writer.WriteValue("linksCfg", new Norlelia.UI.WebControls.Utilities.Json.Converters.LinkConfigCollectionJsonConverter(), Links);
			writer.WriteValueToLower("displayStyle", DisplayStyle, _defaultDisplayStyle);
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new Label(this);
		}

		// The AjaxEvents getter creates the set when none exists, so the nested events object is
		// written even for a label with no events configured.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(DisplayStylePropertyName, DisplayStyle, _defaultDisplayStyle);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion
}
