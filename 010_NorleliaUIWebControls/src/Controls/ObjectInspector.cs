/*
 * Provides the server side of an object inspector web control: its Ajax events, its display
 * options, and the object data sent back by the browser. ObjectInspectorAjaxEvents creates its
 * four events on first read and adds to the client config only those that are not default.
 * ObjectInspector owns one such collection, writes it to metadata under a fixed key and reads it
 * back from the same key. Render emits two hidden inputs, and LoadPostData reads them on postback
 * to refresh the raw object JSON, which ObjectInfo parses on demand, and ViewName. SaveMask is a
 * LoadMask whose default message is "Saving".
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Imports

	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.Design.WebControls;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	/// <summary>
	/// Server-side Ajax events of the inspector, each created on first read and bound to this
	/// collection.
	/// </summary>
	public class ObjectInspectorAjaxEvents : LayoutControlAjaxEvents
	{
		#region Fields: Private

		private ComponentAjaxEvent _propertyChange;
		private ComponentAjaxEvent _viewChange;
		private ComponentAjaxEvent _designModeUsageTypeChange;
		private ComponentAjaxEvent _eventEditorRequest;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Binds the collection to its parent control through the base constructor.
		/// </summary>
		public ObjectInspectorAjaxEvents(WebControl parentControl)
			: base(parentControl) {
		}

		/// <summary>
		/// Copy constructor that relies on the base constructor; ObjectInspector's copy constructor
		/// calls InitOwners on the result afterwards.
		/// </summary>
		public ObjectInspectorAjaxEvents(ObjectInspectorAjaxEvents source)
			: base(source) {			
		}

		#endregion

		#region Properties: Pubic

		/// <summary>
		/// The listener argument order here is propertyName, value, parentPath, the same order
		/// WriteInitialConfig appends to ArgumentList.
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "propertyName")]
		[ListenerArgument(1, "value")]
		[ListenerArgument(2, "parentPath")]
		[Description("Fires after a property value has changed.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentPropertyAttribute(true)]
		public virtual ComponentAjaxEvent PropertyChange {
			get {
				// Because the event is created on first read, the IsDefault check in
				// WriteInitialConfig allocates it even when nothing is configured.
				return _propertyChange ?? (_propertyChange = new ComponentAjaxEvent(this));
			}
		}

		[NotifyParentPropertyAttribute(true)]
		[ListenerArgument(0, "view")]
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent ViewChange {
			get {
				return _viewChange ?? (_viewChange = new ComponentAjaxEvent(this));
			}
		}

		[ListenerArgument(0, "designModeUsageType")]
		[NotifyParentPropertyAttribute(true)]
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent DesignModeUsageTypeChange {
			get {
				return _designModeUsageTypeChange ?? (_designModeUsageTypeChange = new ComponentAjaxEvent(this));
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "eventName", typeof(string))]
		[ListenerArgument(1, "isSubscribe", typeof(string))]
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		[NotifyParentPropertyAttribute(true)]
		public virtual ComponentAjaxEvent EventEditorRequest {
			get {
				return _eventEditorRequest ?? (_eventEditorRequest = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Calls the base first, then handles each of the four events the same way: if the event is
		/// not default, it appends that event's argument names, builds a converter carrying the
		/// event name and writes the event under a lowercase client key.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Events left at their default are not written to the client config at all.
			if (!PropertyChange.IsDefault) {
				PropertyChange.ArgumentList.AddRange(new[] { "propertyName", "value", "parentPath" });
				var converter = new AjaxEventJsonConverter { EventName = "PropertyChange" };
				writer.WriteValue("propertychange", converter, PropertyChange, null, ConfigOwner);
			}
			if (!ViewChange.IsDefault) {
				ViewChange.ArgumentList.AddRange(new[] { "view" });
				var converter = new AjaxEventJsonConverter { EventName = "ViewChange" };
				writer.WriteValue("viewchange", converter, ViewChange, null, ConfigOwner);
			}
			if (!DesignModeUsageTypeChange.IsDefault) {
				DesignModeUsageTypeChange.ArgumentList.AddRange(new[] { "designModeUsageType" });
				var converter = new AjaxEventJsonConverter { EventName = "DesignModeUsageTypeChange" };
				writer.WriteValue("designmodeusagetypechange", converter, DesignModeUsageTypeChange, null, ConfigOwner);
			}
			if (!EventEditorRequest.IsDefault) {
				// These argument names match the two string-typed ListenerArgument attributes on
				// EventEditorRequest.
				EventEditorRequest.ArgumentList.AddRange(new[] { "eventName", "isSubscribe" });
				var converter = new AjaxEventJsonConverter { EventName = "EventEditorRequest" };
				writer.WriteValue("eventeditorrequest", converter, EventEditorRequest, null, ConfigOwner);
			}
		}

		#endregion

	}

	/// <summary>
	/// Server control that maps to the client class named in InstanceOf.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ObjectInspector")]
	public class ObjectInspector : ControlLayoutBase
	{
		#region Fields: Private

		private static readonly object _eventDataChanged = new object();
		/// <summary>
		/// Shared by all instances; SetObjectInfo uses it to serialize the dictionary in string
		/// mode.
		/// </summary>
		private static readonly DictionaryJsonConverter _jsonConverter =
			new DictionaryJsonConverter(DictionaryJsonConverterType.String);
		/// <summary>
		/// Key under which WriteMetaData writes the Ajax events and under which ApplyMetaDataValue
		/// recognizes them.
		/// </summary>
		private const string AjaxEventsPropertyName = "EL1";
		/// <summary>
		/// Raw JSON from the posted hidden field; it stays null until a postback supplies a
		/// non-empty value.
		/// </summary>
		private string _objectInfoJson;
		private bool _baseLoadPostData;
		private DesignModeClassDescriptorJsonConverter _objectInspectorSourceConverter;
		/// <summary>
		/// Created on first read using the UserConnection current at that moment.
		/// </summary>
		private DesignModeClassDescriptorJsonConverter ObjectInspectorSourceConverter =>
			_objectInspectorSourceConverter ??
				(_objectInspectorSourceConverter = new DesignModeClassDescriptorJsonConverter(UserConnection));
		/// <summary>
		/// Lets the PropertiesDataSource lookup run once even when it finds nothing; the
		/// PropertiesDataSourceId setter clears it.
		/// </summary>
		private bool _isPropertiesDataSourceInitialized;
		private DataSource _propertiesDataSource;
		private ObjectInspectorAjaxEvents _ajaxEvents;
		/// <summary>
		/// Reset by LoadPostData when new JSON arrives, and set by the ObjectInfo getter and by
		/// SetObjectInfo.
		/// </summary>
		private bool _isObjectInfoInitialized;
		private Dictionary<string, string> _objectInfo;


		#endregion

		#region Constructors: Public

		/// <summary>
		/// Registers the two string lists this control uses.
		/// </summary>
		public ObjectInspector() {
			StringLists.Add("Norlelia.UI.WebControls.ObjectInspector");
			StringLists.Add("Norlelia.UI.WebControls.NumberEdit");
		}

		/// <summary>
		/// The copied events are rebound to the new instance by InitOwners, so they report to the
		/// copy rather than to the source.
		/// </summary>
		public ObjectInspector(ObjectInspector source)
			: base(source) {
			if (source._ajaxEvents != null) {
				_ajaxEvents = new ObjectInspectorAjaxEvents(source._ajaxEvents);
				_ajaxEvents.InitOwners(this);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get { return "objectinspector"; }
		}

		/// <summary>
		/// Searches the Page for the control whose ID is PropertiesDataSourceId and caches the
		/// result until that ID is set again.
		/// </summary>
		public DataSource PropertiesDataSource {
			get {
				if (_isPropertiesDataSourceInitialized) {
					return _propertiesDataSource;
				}
				_propertiesDataSource = ControlUtilities.FindControl<DataSource>(Page, PropertiesDataSourceId);
				_isPropertiesDataSourceInitialized = true;
				return _propertiesDataSource;
			}
		}

		[Category("Config Options")]
		[IDReferenceProperty(typeof(EntityDataSource))]
		[DefaultValue("")]
		public virtual string PropertiesDataSourceId {
			get {
				object value = ViewState["PropertiesDataSourceId"];
				// Returns an empty string when nothing has been stored, which matches
				// DefaultValue("").
				return value == null ? string.Empty : (string) value;
			}
			set {
				ViewState["PropertiesDataSourceId"] = value;
				_isPropertiesDataSourceInitialized = false;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Server-side Ajax EventHandlers")]
		public ObjectInspectorAjaxEvents AjaxEvents {
			get {
				// InitOwners runs on first creation here, and in the copy constructor for copied
				// events.
				if (_ajaxEvents == null) {
					_ajaxEvents = new ObjectInspectorAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
				}
				return _ajaxEvents;
			}
		}

		/// <summary>
		/// Parses the posted JSON on first read after each reset into a map of strings. For
		/// example, {"Caption":"Save"} gives Caption → Save, and with no posted JSON "{}" gives an
		/// empty map.
		/// </summary>
		public Dictionary<string, string> ObjectInfo {
			get {
				if (_objectInfo == null) {
					_objectInfo = new Dictionary<string, string>();
				}
				if (_isObjectInfoInitialized) {
					return _objectInfo;
				}
				// The same dictionary instance is cleared and refilled, so callers keep a
				// reference that stays valid.
				_objectInfo.Clear();
				JObject data = JObject.Parse(_objectInfoJson ?? "{}");
				foreach (var item in data.Properties()) {
					// Values keep their JSON text, and keys and values wrapped in double quotes
					// lose one pair of them.
					_objectInfo[ChopQuotes(item.Name)] = ChopQuotes(item.Value.ToString());
				}
				_isObjectInfoInitialized = true;
				return _objectInfo;
			}
		}

		#region ViewName

		/// <summary>
		/// When unset, this is "Properties" unless ViewButtonsMode is None, in which case it is
		/// empty. A posted view name overrides it in LoadPostData.
		/// </summary>
		public virtual string ViewName {
			get {
				object value = ViewState["ViewName"];
				return value != null ? (string)value : ViewButtonsMode !=
					ObjectInspectorViewButtonsMode.None
						? "Properties"
						: string.Empty;
			}
			set {
				ViewState["ViewName"] = value;
			}
		}

		#endregion

		#region ViewButtonsMode

		[DefaultValue(ObjectInspectorViewButtonsMode.Object)]
		public virtual ObjectInspectorViewButtonsMode ViewButtonsMode {
			get {
				object value = ViewState["ViewButtonsMode"];
				// Falls back to Object, the same default WriteInitialConfig passes.
				return value != null ? (ObjectInspectorViewButtonsMode)value : ObjectInspectorViewButtonsMode.Object;
			}
			set {
				ViewState["ViewButtonsMode"] = value;
			}
		}

		#endregion

		#region IsDescriptionVisible

		[DefaultValue(true)]
		public virtual bool IsDescriptionVisible {
			get {
				object value = ViewState["IsDescriptionVisible"];
				// An unset value reads as true; the same pattern applies to the other visibility
				// flags and to UseGroups.
				return value == null || (bool)value;
			}
			set {
				ViewState["IsDescriptionVisible"] = value;
			}
		}

		#endregion

		#region IsGroupButtonVisible

		[DefaultValue(true)]
		public virtual bool IsGroupButtonVisible {
			get {
				object value = ViewState["IsGroupButtonVisible"];
				return value == null || (bool) value;
			}
			set {
				ViewState["IsGroupButtonVisible"] = value;
			}
		}

		#endregion
		#region IsSortingButtonVisible

		[DefaultValue(true)]
		public virtual bool IsSortingButtonVisible {
			get {
				object value = ViewState["IsSortingButtonVisible"];
				return value == null || (bool)value;
			}
			set {
				ViewState["IsSortingButtonVisible"] = value;
			}
		}

		#endregion

		#region UseGroups

		[DefaultValue(true)]
		public virtual bool UseGroups {
			get {
				object value = ViewState["UseGroups"];
				return value == null || (bool)value;
			}
			set {
				ViewState["UseGroups"] = value;
			}
		}

		#endregion
		#region SortingType

		[DefaultValue(ObjectInspectorSortingType.Position)]
		public virtual ObjectInspectorSortingType SortingType {
			get {
				object value = ViewState["SortingType"];
				// Falls back to Position, matching the attribute and the config default.
				return value != null ? (ObjectInspectorSortingType)value : ObjectInspectorSortingType.Position;
			}
			set {
				ViewState["SortingType"] = value;
			}
		}

		#endregion

		#endregion

		#region Methods: Private

		/// <summary>
		/// Trims only values that both start and end with a double quote, using
		/// StringUtilities.Chop; empty and null values are returned unchanged.
		/// </summary>
		private string ChopQuotes(string value) {
			if (!string.IsNullOrEmpty(value) && value.StartsWith("\"") && value.EndsWith("\"")) {
				return StringUtilities.Chop(value);
			}
			return value;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Keeps the base result and returns it. The two hidden fields written by Render only
		/// override state when they are posted non-empty, so an empty field keeps earlier values.
		/// </summary>
		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			_baseLoadPostData = base.LoadPostData(postDataKey, postCollection);
			string infoValue = postCollection[ClientID + "_ObjectInfo"];
			if (!string.IsNullOrEmpty(infoValue)) {
				_objectInfoJson = infoValue;
				// Forces the next read of ObjectInfo to parse the new JSON.
				_isObjectInfoInitialized = false;
			}
			string viewName = postCollection[ClientID + "_ViewName"];
			if (!string.IsNullOrEmpty(viewName)) {
				ViewName = viewName;
			}
			return _baseLoadPostData;
		}

		/// <summary>
		/// Writes the two hidden inputs ahead of the base markup. Their names are ClientID plus
		/// "_ObjectInfo" and "_ViewName", the keys LoadPostData reads.
		/// </summary>
		protected override void Render(HtmlTextWriter writer) {
			string hiddenID = "'" + ClientID + "_ObjectInfo'";
			writer.Write("<INPUT type=hidden id=" + hiddenID + " name=" + hiddenID + " value = ''/>");
			hiddenID = "'" + ClientID + "_ViewName'";
			writer.Write("<INPUT type=hidden id=" + hiddenID + " name=" + hiddenID + " value = ''/>");
			base.Render(writer);
		}

		/// <summary>
		/// Mirrors WriteMetaData: on the EL1 entry it steps into the nested object, lets AjaxEvents
		/// read it, then steps out.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Passes each option together with the same default its getter uses. The data source ID
		/// goes through ToClientIdJsonConverter.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("propertyDataSource", new ToClientIdJsonConverter(), PropertiesDataSourceId,
				string.Empty, ConfigOwner);
			writer.WriteValue("viewButtonsMode",
				ViewButtonsMode, ObjectInspectorViewButtonsMode.Object);
			writer.WriteValue("isDescriptionVisible", IsDescriptionVisible, true);
			writer.WriteValue("isGroupButtonVisible", IsGroupButtonVisible, true);
			writer.WriteValue("isSortingButtonVisible", IsSortingButtonVisible, true);
			writer.WriteValue("useGroups", UseGroups, true);
			writer.WriteValue("sortingType", SortingType, ObjectInspectorSortingType.Position);
		}

		/// <summary>
		/// Clones through the copy constructor, so the Ajax events are copied and rebound to the
		/// clone.
		/// </summary>
		public override object Clone()
		{
			return new ObjectInspector(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The AjaxEvents getter creates the collection when it is absent, so this block runs
			// on every call and writes an EL1 object.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public void EnableGrouping(bool enable) {
			// Queues a call on the client object, with the flag serialized as a JSON boolean.
			AddScript("{0}.enableGrouping({1});", ClientID, Json.Serialize(enable));
		}

		public void SetSorting(ObjectInspectorSortingType sortingType) {
			// Sends the enum member name as a JSON string.
			AddScript("{0}.setSorting({1});", ClientID, Json.Serialize(sortingType.ToString()));
		}

		/// <summary>
		/// For example, a caller replacing the object shown in the inspector passes the new
		/// name/value pairs here.
		/// </summary>
		public void SetObjectInfo(Dictionary<string, string> objectInfo) {
			// Replaces the cached dictionary directly and marks it initialized, so ObjectInfo
			// returns it without parsing posted JSON. The client receives it as a quoted
			// JSON string.
			_objectInfo = objectInfo;
			_isObjectInfoInitialized = true;
			// Serializes twice: the inner call turns the map into JSON text, and the outer call
			// wraps that text as a JavaScript string literal. The trailing false is passed as the
			// second argument.
			AddScript(ClientID + ".setObjectInfo(" + Json.Serialize(Json.Serialize(objectInfo, _jsonConverter)) + ",false);");
		}

		public void SetPropertyIsVisible(string propertyName, bool isVisible) {
			// An empty parent path targets a property at the top level.
			SetPropertyIsVisible(propertyName, string.Empty, isVisible);
		}

		public void SetPropertyIsVisible(string propertyName, string parentPropertiesPath, bool isVisible) {
			AddScript("{0}.setPropertyIsVisible('{1}','{2}',{3});", ClientID, propertyName, parentPropertiesPath,
				Json.Serialize(isVisible));
		}

		public void SetPropertyIsEnabled(string propertyName, bool isEnabled) {
			SetPropertyIsEnabled(propertyName, string.Empty, isEnabled);
		}

		/// <summary>
		/// Inserts the property name and parent path between single quotes as given, and serializes
		/// the flag as a JSON boolean.
		/// </summary>
		public void SetPropertyIsEnabled(string propertyName, string parentPropertiesPath, bool isEnabled) {
			AddScript("{0}.setPropertyIsEnabled('{1}','{2}',{3});", ClientID, propertyName, parentPropertiesPath,
				Json.Serialize(isEnabled));
		}

		public void Clear() {
			AddScript("{0}.clear();", ClientID);
		}

		/// <summary>
		/// With no descriptor, the client rebuilds from what it already has. Otherwise the
		/// descriptor is serialized with a converter built from UserConnection. Both paths queue
		/// the script through ScriptManager directly.
		/// </summary>
		public void Rebuild(DesignModeClassDescriptor descriptor = null) {
			if (descriptor == null) {
				ScriptManager.AddScript(string.Format("{0}.rebuild();", ClientID));
				return;
			}
			string resultDescriptor = Json.Serialize(descriptor,
				new DesignModeClassDescriptorJsonConverter(UserConnection));
			ScriptManager.AddScript(string.Format("{0}.rebuild({1});", ClientID, resultDescriptor));
		}

		#endregion

	}

	#region Class: SaveMask

	/// <summary>
	/// Load mask variant whose message defaults to "Saving".
	/// </summary>
	public class SaveMask : LoadMask
	{

		#region Constructors: Public

		public SaveMask() {
			_defaultMsg = "Saving";
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The text to display in a saving message box (defaults to 'Saving').
		/// </summary>
		[DefaultValue("Saving")]
		[Description("The text to display in a saving message box (defaults to 'Saving').")]
		public override string Msg
		{
			get
			{
				// A null entry in ViewState falls back to the default message set in the
				// constructor.
				return (string)ViewState["Msg"] ?? _defaultMsg;
			}
			set
			{
				ViewState["Msg"] = value;
			}
		}

		#endregion

	}

	#endregion

}
