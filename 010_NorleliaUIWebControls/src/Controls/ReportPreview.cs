/*
 * Server-side configuration for a report preview control built on a Silverlight container. The
 * control is defined together with the Ajax event sets it exposes. Each class takes part in two
 * output paths, each calling the base class first and then handling its own part. WriteMetaData
 * stores values under short keys that ApplyMetaDataValue reads back, and WriteInitialConfig emits
 * client-side config. Event objects and collections are created lazily on first property access.
 * Clone runs a copy constructor that rebuilds event objects from the source and reparents them to
 * the copy.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: SilverlightContainerAjaxEvents

	/// <summary>
	/// The MetaPropertyName here is the same constant used by WriteMetaData and ApplyMetaDataValue,
	/// so the designer entry and the stored metadata refer to one key.
	/// </summary>
	[DesignModeEvent(Name = "PluginLoaded", Group = "Action", Position = 1, UsageType = DesignModeUsageType.Designer,
		MetaPropertyName = ReadyPropertyName)]
	[DesignModeEvent(Name = "Collapse", UsageType = DesignModeUsageType.Server)]
	[DesignModeEvent(Name = "Expand", UsageType = DesignModeUsageType.Server)]
	public class SilverlightContainerAjaxEvents : ContainerAjaxEvents
	{

		#region Constants: Private

		/// <summary>
		/// Metadata key for the PluginLoaded event. It is private, so the derived class can define
		/// its own key with the same constant name without clashing.
		/// </summary>
		private const string ReadyPropertyName = "GJ1";

		#endregion

		#region Fields: Private

		/// <summary>
		/// These stay null until their property getter runs. WriteMetaData tests the field rather
		/// than the property, so an untouched PluginLoaded is not written.
		/// </summary>
		private ComponentAjaxEvent _pluginLoaded;
		private ComponentAjaxEvent _pluginDisposing;
		private ComponentAjaxEvent _customEvent;
		private ComponentAjaxEvent _dragEnter;
		private ComponentAjaxEvent _dragOver;
		private ComponentAjaxEvent _dragOut;
		private ComponentAjaxEvent _dragDrop;

		#endregion

		#region Constructors: Public

		public SilverlightContainerAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// Rebuilds the PluginLoaded event from the source only when the source had created one.
		/// The copy's parent is then set to this instance so it does not point back at the source.
		/// </summary>
		public SilverlightContainerAjaxEvents(SilverlightContainerAjaxEvents source) : base(source) {
			if (source._pluginLoaded != null) {
				_pluginLoaded = new ComponentAjaxEvent(source.PluginLoaded);
				_pluginLoaded.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "args")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent PluginLoaded {
			get {
				// Creates the event on first read with this collection as its owner, so the getter
				// never returns null.
				return _pluginLoaded ?? (_pluginLoaded = new ComponentAjaxEvent(this));
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "sender", typeof(object))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ListenerArgument(1, "args")]
		public virtual ComponentAjaxEvent PluginDisposing {
			get {
				return _pluginDisposing ?? (_pluginDisposing = new ComponentAjaxEvent(this));
			}
		}

		[ListenerArgument(1, "args")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ListenerArgument(0, "sender", typeof(object))]
		public virtual ComponentAjaxEvent CustomEvent {
			get {
				return _customEvent ?? (_customEvent = new ComponentAjaxEvent(this));
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "event")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent DragEnter {
			get {
				return _dragEnter ?? (_dragEnter = new ComponentAjaxEvent(this));
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "event")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent DragOver {
			get {
				return _dragOver ?? (_dragOver = new ComponentAjaxEvent(this));
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ListenerArgument(0, "event")]
		public virtual ComponentAjaxEvent DragOut {
			get {
				return _dragOut ?? (_dragOut = new ComponentAjaxEvent(this));
			}
		}

		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "event")]
		public virtual ComponentAjaxEvent DragDrop {
			get {
				return _dragDrop ?? (_dragDrop = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The base handles its own keys first. When the current name equals this class's key, the
		/// reader steps into the nested object, loads PluginLoaded, and steps back out. This
		/// mirrors the WriteStartObject/WriteFinishObject pair in WriteMetaData. Any other name
		/// returns without moving the reader.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string name;
			if ((name = reader.CurrentName) != null) {
				if (name != ReadyPropertyName) {
					return;
				}
				reader.ReadInto();
				PluginLoaded.ReadMetaData(reader);
				reader.ReadOut();
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Runs after all metadata values are applied, so an event loaded during
			// ApplyMetaDataValue is linked back to this collection.
			if (_pluginLoaded != null) {
				_pluginLoaded.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// For each event whose IsDefault is false, the handler argument names are appended to its
		/// ArgumentList, and it is written under a client key through a converter that carries the
		/// server event name. Reading the properties here creates any missing event objects.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer,
			IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!PluginLoaded.IsDefault) {
				// The names match the ListenerArgument attribute on PluginLoaded: "args" at
				// position 0.
				PluginLoaded.ArgumentList.AddRange(new[] {
					"args"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "PluginLoaded"
				};
				// The client key does not always echo the property name. For example,
				// PluginDisposing below is written as "ondisposing".
				writer.WriteValue("onpluginloaded", converter, PluginLoaded, null, ConfigOwner);
			}
			if (!PluginDisposing.IsDefault) {
				// Two arguments in order, matching ListenerArgument positions 0 ("sender") and 1
				// ("args") on the property.
				PluginDisposing.ArgumentList.AddRange(new[] {
					"sender",
					"args"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "PluginDisposing"
				};
				writer.WriteValue("ondisposing", converter, PluginDisposing, null, ConfigOwner);
			}
			if (!CustomEvent.IsDefault) {
				CustomEvent.ArgumentList.AddRange(new[] {
					"sender",
					"args"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "CustomEvent"
				};
				writer.WriteValue("oncustomevent", converter, CustomEvent, null, ConfigOwner);
			}
			if (!DragEnter.IsDefault) {
				// The drag events each take one argument, "event", as declared by their
				// ListenerArgument attributes.
				DragEnter.ArgumentList.AddRange(new[] {
					"event"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "DragEnter"
				};
				writer.WriteValue("ondragenter", converter, DragEnter, null, ConfigOwner);
			}
			if (!DragOver.IsDefault) {
				DragOver.ArgumentList.AddRange(new[] {
					"event"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "DragOver"
				};
				writer.WriteValue("ondragover", converter, DragOver, null, ConfigOwner);
			}
			if (!DragOut.IsDefault) {
				DragOut.ArgumentList.AddRange(new[] {
					"event"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "DragOut"
				};
				writer.WriteValue("ondragout", converter, DragOut, null, ConfigOwner);
			}
			if (!DragDrop.IsDefault) {
				DragDrop.ArgumentList.AddRange(new[] {
					"event"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "DragDrop"
				};
				writer.WriteValue("ondragdrop", converter, DragDrop, null, ConfigOwner);
			}
		}

		public override object Clone() {
			return new SilverlightContainerAjaxEvents(this);
		}

		/// <summary>
		/// The event is nested as an object under the key, so ApplyMetaDataValue must use
		/// ReadInto/ReadOut to read it back.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			if (_pluginLoaded != null) {
				writer.WriteStartObject(ReadyPropertyName);
				_pluginLoaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion

	#region Class: ReportPreviewAjaxEvents

	[DesignModeEvent(Name = "Ready", Group = "Action", Position = 1, UsageType = DesignModeUsageType.Designer,
		MetaPropertyName = ReadyPropertyName)]
	public class ReportPreviewAjaxEvents : SilverlightContainerAjaxEvents
	{

		#region Constants: Private

		/// <summary>
		/// Separate key for the Ready event. The base class still handles its own key, because each
		/// ApplyMetaDataValue override calls its base first.
		/// </summary>
		private const string ReadyPropertyName = "GH1";

		#endregion

		#region Fields: Private

		private PageComponentConfirmableAjaxEvent _ready;

		#endregion

		#region Constructors: Public

		public ReportPreviewAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// The base copy constructor handles PluginLoaded. This one recreates Ready and points its
		/// ParentAjaxEvents at the new collection.
		/// </summary>
		public ReportPreviewAjaxEvents(ReportPreviewAjaxEvents source) : base(source) {
			if (source._ready != null) {
				_ready = new PageComponentConfirmableAjaxEvent(source.Ready);
				_ready.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The listener receives "el" at position 0 and "e" at position 1. WriteInitialConfig adds
		/// the same names in the same order.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(1, "e", typeof(object), "The ready event")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "el", typeof(Button), "this")]
		public virtual PageComponentConfirmableAjaxEvent Ready {
			get {
				return _ready ?? (_ready = new PageComponentConfirmableAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Runs after the SilverlightContainerAjaxEvents override, so one metadata pass can fill
		/// both the base key and this class's key.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string name;
			if ((name = reader.CurrentName) != null) {
				if (name != ReadyPropertyName) {
					return;
				}
				reader.ReadInto();
				Ready.ReadMetaData(reader);
				reader.ReadOut();
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			if (_ready != null) {
				_ready.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer,
			IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Ready is written under the client key "ready", without the "on" prefix the base
			// class events use.
			if (!Ready.IsDefault) {
				Ready.ArgumentList.AddRange(new[] {
					"el",
					"e"
				});
				var converter = new AjaxEventJsonConverter {
					EventName = "Ready"
				};
				writer.WriteValue("ready", converter, Ready, null, ConfigOwner);
			}
		}

		public override object Clone() {
			return new ReportPreviewAjaxEvents(this);
		}

		/// <summary>
		/// The base writes its PluginLoaded object first, then Ready is nested under this class's
		/// own key.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			if (_ready != null) {
				writer.WriteStartObject(ReadyPropertyName);
				_ready.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion

	#region Class: SilverlightContainerBase

	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Designer,
		ForeignPackageEditMode = ForeignPackageEditMode.Disabled)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AlignedByCaption", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Width", UsageType = DesignModeUsageType.Designer, DefValue = "300")]
	[DesignModeProperty(Name = "Height", UsageType = DesignModeUsageType.Designer, DefValue = "300")]
	[DesignModeProperty(Name = "Source", FormatType = DesignModePropertyScriptFormatType.Boolean, Group = "Data",
		MetaPropertyName = SourcePropertyName)]
	public abstract class SilverlightContainerBase : Container
	{

		#region Constants: Private

		/// <summary>
		/// Metadata key for Source. It is shared by the DesignModeProperty attribute,
		/// ApplyMetaDataValue and WriteMetaData.
		/// </summary>
		private const string SourcePropertyName = "FI1";

		#endregion

		#region Fields: Protected

		[System.CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
			"CA1051:DoNotDeclareVisibleInstanceFields", Justification =
				"Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultSource = string.Empty;

		#endregion

		#region Fields: Private

		private SilverlightScriptableEventCollection _scriptableEvents;
		private SimpleItemCollection _parameters;

		#endregion

		#region Constructors: Protected

		protected SilverlightContainerBase() {
			// 300 pixels, matching the DefValue "300" given for Width and Height in the class
			// attributes.
			_defaultWidth = new Unit(300d, UnitType.Pixel);
			_defaultHeight = new Unit(300d, UnitType.Pixel);
		}

		protected SilverlightContainerBase(SilverlightContainerBase source) : base(source) {
			_defaultWidth = new Unit(300d, UnitType.Pixel);
			_defaultHeight = new Unit(300d, UnitType.Pixel);
			// Copies Source only when it differs from the default. Going through the setter also
			// puts the value into the copy's Parameters.
			if (source.Source != _defaultSource) {
				Source = source.Source;
			}
		}

		#endregion

		#region Properties: Public

		[Browsable(false)]
		public override VerticalAlign CaptionVerticalAlign {
			get {
				return _defaultCaptionVerticalAlign;
			}
		}

		/// <summary>
		/// Reads ViewState first and falls back to _defaultSource. A value stored in ViewState wins
		/// even if it is empty.
		/// </summary>
		public string Source {
			get {
				var value = ViewState["Source"];
				if (value != null) {
					return (string)value;
				}
				return _defaultSource;
			}
			// Keeps ViewState and the "source" parameter in step. Example: with no Parameters yet,
			// setting "X" stores "X", then the Parameters getter seeds a "source" item from the
			// new Source value, and SetItemValue sets it to "X" again.
			set {
				ViewState["Source"] = value;
				Parameters.SetItemValue("source", value);
			}
		}

		/// <summary>
		/// Определяет коллекцию событий <see href="SilverlightScriptableEvent">события</see> Silverlight-компонента.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public virtual SilverlightScriptableEventCollection ScriptableEvents {
			get {
				if (_scriptableEvents == null) {
					_scriptableEvents = new SilverlightScriptableEventCollection();
				}
				return _scriptableEvents;
			}
		}

		/// <summary>
		/// Определяет коллекцию параметров <see href="SimpleItem">параметров</see> Silverlight-компонента.
		/// </summary>
		[ViewStateMember]
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public SimpleItemCollection Parameters {
			// Created on first access and seeded with a "source" item only when Source is
			// non-empty at that moment. Later Source changes reach it through the setter.
			get {
				if (_parameters == null) {
					_parameters = new SimpleItemCollection();
					if (!string.IsNullOrEmpty(Source)) {
						_parameters.Add(new SimpleItem {
							Name = "source",
							Value = Source
						});
					}
				}
				return _parameters;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Unlike the event classes, Source is a plain string value. It is read directly and
		/// assigned through the setter, so Parameters is updated too.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string name;
			if ((name = reader.CurrentName) != null) {
				if (name != SourcePropertyName) {
					return;
				}
				Source = reader.GetStringValue();
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Both collections are written on every call. Reading the properties creates them if they
		/// are absent.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer,
			IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("scriptableEvents", new SilverlightScriptableEventCollectionJsonConverter(),
				ScriptableEvents);
			writer.WriteValue("parameters", new SimpleItemCollectionJsonConverter(),
				Parameters);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Source is written with _defaultSource supplied as its default value.
			writer.WriteValue(SourcePropertyName, Source, _defaultSource);
		}

		#endregion
	}

	#endregion

	#region Class: ReportPreview

	/// <summary>
	/// Silverlight-компонент управления превью отчетов.
	/// </summary>
	[DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Server,
		ForeignPackageEditMode = ForeignPackageEditMode.Disabled)]
	[InstanceOf(ClassName = "Norlelia.ReportPreview")]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Server, MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "Source", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "SplitterSize", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "HasSplitter", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CollapseMode", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", UsageType = DesignModeUsageType.Designer,
		FormatType = DesignModePropertyScriptFormatType.Boolean)]
	public class ReportPreview : SilverlightContainerBase
	{

		#region Constants: Private

		/// <summary>
		/// Metadata key under which the whole ReportPreviewAjaxEvents object is nested.
		/// </summary>
		private const string AjaxEventsPropertyName = "GG1";

		#endregion

		#region Fields: Private

		private ReportPreviewAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		public ReportPreview() {
			StringLists.Add("Norlelia.UI.WebControls.ReportPreview");
		}

		/// <summary>
		/// Event settings are cloned through the private AjaxEvents setter, which reparents them to
		/// this control. If the source had none, reading AjaxEvents creates a fresh set.
		/// CustomEvent is then pointed at the client method onCustomEvent on this control's
		/// ClientID, passing sender and args.
		/// </summary>
		public ReportPreview(ReportPreview source) : base(source) {
			if (source._ajaxEvents != null) {
				AjaxEvents = new ReportPreviewAjaxEvents(source._ajaxEvents);
			}
			RegisterSilverlightScriptableEvents();
			AjaxEvents.CustomEvent.OnClientEvent = $"{ClientID}.onCustomEvent(sender,args)";
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Client-side type name for this control.
		/// </summary>
		public override string XTypeName {
			get {
				return "reportpreview";
			}
		}

		[Browsable(true)]
		public override LocalizableString Caption {
			get {
				return GetCaption();
			}
			set {
				base.Caption = value;
			}
		}

		[DefaultValue("")]
		public virtual string ReportSchemaUId {
			get {
				// A missing ViewState value yields an empty string, which is also the default used
				// when writing client config.
				return ViewState["ReportSchemaUId"]?.ToString() ?? string.Empty;
			}
			set {
				ViewState["ReportSchemaUId"] = value;
			}
		}

		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public ReportPreviewAjaxEvents AjaxEvents {
			// Lazily creates the events with this control as owner. If the control is already
			// tracking view state, tracking starts on the new object so later changes to it are
			// recorded.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new ReportPreviewAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			} private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		#region Methods: Private

		private void RegisterSilverlightScriptableEvents() {
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// Steps into the nested object under the AjaxEvents key and lets the event collection read
		/// its own keys, which cover both "Ready" and "PluginLoaded".
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string name;
			if ((name = reader.CurrentName) != null) {
				if (name != AjaxEventsPropertyName) {
					return;
				}
				reader.ReadInto();
				AjaxEvents.ReadMetaData(reader);
				reader.ReadOut();
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Adds the item to Controls and LazyItems only where it is not already present, so
		/// repeated adds do not duplicate it.
		/// </summary>
		protected override void AfterItemAdd(Component item) {
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Uses the same position for both lists, and skips any list that already contains the
		/// item.
		/// </summary>
		protected override void AfterItemInsert(int position, Component item) {
			if (!Controls.Contains(item)) {
				Controls.AddAt(position, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(position, item);
			}
		}

		/// <summary>
		/// Only LazyItems is updated here; Controls is left as it is.
		/// </summary>
		protected override void AfterItemRemove(Component item) {
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		#endregion


		#region Methods: Public

		/// <summary>
		/// Записывает свойства компонента в конфиг при первоначальной инициализации компонента.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer,
			IManualConfigSerialization owner = null) {
			// ReportSchemaUId is written to the client config with an empty string as its default.
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("reportSchemaUId", ReportSchemaUId, string.Empty);
		}

		public override object Clone() {
			return new ReportPreview(this);
		}

		/// <summary>
		/// Записывает свойства компонента, маппируемый на JavaScript-свойства класса.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The event set is written only if it was created. Its object is nested under the
			// AjaxEvents key that ApplyMetaDataValue reads back.
			if (_ajaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				_ajaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Queues a client script instead of changing the ReportSchemaUId property. The value is
		/// JSON-serialized so it becomes a quoted, escaped string literal. For example, "abc"
		/// produces ClientID.setReportSchemaUId("abc");.
		/// </summary>
		public void SetReportSchemaUId(string reportSchemaUId) {
			AddScript("{0}.setReportSchemaUId({1});", ClientID, Norlelia.Common.Json.Json.Serialize(reportSchemaUId));
		}

		#endregion

	}

	#endregion
}
