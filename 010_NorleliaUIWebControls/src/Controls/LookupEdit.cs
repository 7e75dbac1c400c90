namespace Norlelia.UI.WebControls.Controls {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Web;
	using System.Web.UI;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Store;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#region Class: LookupEdit

	/// <summary>
	/// Lookup field.
	/// </summary>
	[DesignModeClass(UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "Caption", FormatType = DesignModePropertyScriptFormatType.Text, UsageType = DesignModeUsageType.Run,
		Position = 2, ForeignPackageEditMode = ForeignPackageEditMode.AllowDatabaseEditOnly),
	DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Design, Position = 3),
	DesignModeProperty(Name = "EmptyText", Position = 5, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Design, Position = 6),
	DesignModeProperty(Name = "Width", Position = 8, UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "CaptionPosition", Position = 9, UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "CaptionVerticalAlign", Position = 10, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "AlignedByCaption", Position = 11, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "Margins", Position = 12, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "DataSource", Position = 13, UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "ColumnUId", Position = 14, UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "Enabled", Position = 16, UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "Hidden", Position = 17, UsageType = DesignModeUsageType.Run),
	DesignModeProperty(Name = "Required", Position = 18, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "LookupSchemaUId", Group = "Data", UsageType = DesignModeUsageType.Run,
		DefValue = "00000000-0000-0000-0000-000000000000", Position = 23, ValuesProvider = "EntitySchemaManagerExceptedUIdValuesProvider",
		MetaPropertyName = LookupSchemaUIdPropertyName),
	DesignModeProperty(Name = "LookupPageSchemaUId", Group = "Data", UsageType = DesignModeUsageType.Run,
		DefValue = "00000000-0000-0000-0000-000000000000", Position = 24, ValuesProvider = "PageSchemaManagerExceptedUIdValuesProvider",
		MetaPropertyName = LookupPageSchemaUIdPropertyName),
	DesignModeProperty(Name = "MultiSelectMode", Group = "Behaviour", DefValue = false, UsageType = DesignModeUsageType.Design),
	DesignModeProperty(Name = "UseDropDownList", Group = "Behaviour", DefValue = true, UsageType = DesignModeUsageType.Design),
	Description("Lookup field."), InstanceOf(ClassName = "Norlelia.LookupEdit"),
	DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Config, MetaPropertyName = AjaxEventsPropertyName),
	DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Design)
	]
	public class LookupEdit: BaseEdit, IPostBackEventHandler {

		#region Events

		private static readonly object _eventValueChanged = new object();
		private static readonly object _eventPrepareLookupFilter = new object();

		#endregion

		#region Constants: Private

		private const string AjaxEventsPropertyName = "BD57";
		private const string LookupSchemaUIdPropertyName = "BD58";
		private const string LookupPageSchemaUIdPropertyName = "BD59";
		private const string MultiSelectModePropertyName = "BD60";
		private const string UseDropDownListPropertyName = "BD61";

		#endregion

		#region Fields: Protected 

		/// <remarks/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultLookupSchemaUId = Guid.Empty;

		/// <remarks/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultLookupPageSchemaUId = Guid.Empty;

		/// <remarks/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultUserContextUId = Guid.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultMultiSelectMode;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultListPrepared;

		/// <remarks/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultUseDropDownList = true;

		#endregion

		private Dictionary <string, object> _selectedValues;
		private string _selectedValuesDisplayColumnName;
		private LookupEditAjaxEvents _ajaxEvents;

		/// <summary>
		/// Selected values of the control. Applies to multiselect mode.
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> SelectedValues {
			get {
				// The dictionary is stored back into view state on first read, so later Add or
				// Clear calls change the persisted instance itself.
				_selectedValues = ViewState["SelectedValues"] as Dictionary<string, object>;
				if (_selectedValues == null) {
					_selectedValues = new Dictionary<string, object>();
					ViewState["SelectedValues"] = _selectedValues;
				}
				return _selectedValues;
			}
		}

		/// <summary>
		/// Gets the name of the source column whose value must match the column value specified in the property DisplayColumnName. If value is not specified than the name of the main column will pe used. Applies to lookups in multiselect mode.
		/// </summary>
		/// <value>
		/// The name of the source column.
		/// </value>
		[AjaxEventUpdate]
		[DefaultValue(null)]
		public virtual string SelectedValuesDisplayColumnName {
			get {
				// The display column is looked up once and cached; SetLookupSchemaUId resets the
				// cache so a new schema is read again.
				if (MultiSelectMode && _selectedValuesDisplayColumnName == null
						&& !GuidUtilities.IsEmpty(LookupSchemaUId)) {
					// GetInstanceByUId is reached only for a non-empty schema UId, and only in
					// multiselect mode.
					EntitySchema entitySchema = UserConnection.EntitySchemaManager.GetInstanceByUId(LookupSchemaUId);
					_selectedValuesDisplayColumnName = entitySchema.GetPrimaryDisplayColumnName();
				}
				return _selectedValuesDisplayColumnName;
			}
		}

		/// <summary>
		/// Gets or sets the UID of the source. Applies to lookups in multiselect mode.
		/// </summary>
		/// <value>
		/// The source schema UID.
		/// </value>
		[Bindable(true, BindingDirection.TwoWay)]
		public virtual Guid SourceSchemaUId {
			get {
				object result = ViewState["SourceSchemaUId"];
				if (result != null) {
					return result.ValueAsType<Guid>();
				}
				return Guid.Empty;
			}
			set {
				ViewState["SourceSchemaUId"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the filter context value. Applies to lookups in multiselect mode.
		/// </summary>
		/// <value>
		/// The filter context value.
		/// </value>
		[Bindable(true, BindingDirection.TwoWay)]
		public virtual string PrepareFilterContext {
			get {
				return (ViewState["PrepareFilterContext"] as string) ?? string.Empty;
			}
			set {
				ViewState["PrepareFilterContext"] = value;
			}
		}

		/// <summary>
		/// User context UId.
		/// </summary>
		/// <returns>UserContext UId</returns>
		public virtual Guid UserContextUId {
			get {
				object result = ViewState["UserContextUId"];
				// The cast assumes view state holds a boxed Guid; any other stored type throws
				// InvalidCastException.
				_defaultUserContextUId = result != null ? (Guid)result : Guid.Empty;
				if (GuidUtilities.IsEmpty(_defaultUserContextUId)) {
					// A fresh key is made once and kept in view state, so the session-data slot
					// used for filters stays the same across postbacks of one page.
					_defaultUserContextUId = Guid.NewGuid();
					ViewState["UserContextUId"] = _defaultUserContextUId;
				}
				return _defaultUserContextUId;
			}
		}

		/// <summary>
		/// Gets or sets the flag that indicates list is ready to be showed. Applies to multiselect lookups.
		/// </summary>
		/// <returns>The flag that indicates list is ready to be showed. By default - false.</returns>
		[DefaultValue(false)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual bool ListPrepared {
			get {
				object result = ViewState["ListPrepared"];
				if (result != null) {
					return (bool)ViewState["ListPrepared"];
				}
				return _defaultListPrepared;
			}
			set {
				ViewState["ListPrepared"] = value;
			}
		}

		#region Property: AjaxEvents

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DescriptionAttribute("Server-side Ajax EventHandlers")]
		[ViewStateMember]
		public virtual LookupEditAjaxEvents AjaxEvents {
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new LookupEditAjaxEvents(this);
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

		#region Property: LookupSchemaUId

		/// <summary>
		/// UID of schema of the selected record.
		/// </summary>
		/// <returns>The UID of the schema. By default - <see cref="Guid.Empty"/>.</returns>
		[DefaultValue(typeof(Guid), "00000000-0000-0000-0000-000000000000")]
		[AjaxEventUpdate(MethodName = "SetLookupSchemaUId")]
		public Guid LookupSchemaUId {
			get {
				object result = ViewState["LookupSchemaUId"];
				if (result == null) {
					return _defaultLookupSchemaUId;
				}
				return (Guid)result;
			}
			set {
				ViewState["LookupSchemaUId"] = value;
			}
		}

		#endregion

		#region Property: LookupPageSchemaUId

		/// <summary>
		/// UID of schema of page with consider records.
		/// </summary>
		/// <returns>The UID of the schema. <see cref="Guid.Empty"/> by default.</returns>
		[DefaultValue(typeof(Guid), "00000000-0000-0000-0000-000000000000")]
		public Guid LookupPageSchemaUId {
			get {
				object result = ViewState["LookupPageSchemaUId"];
				if (result == null) {
					return _defaultLookupPageSchemaUId;
				}
				return (Guid)result;
			}
			set {
				ViewState["LookupPageSchemaUId"] = value;
			}
		}

		#endregion

		#region Property: MultiSelectMode

		/// <summary>
		/// Returns or sets value that determines will the control enable multiselect mode. If value is true user can select several records.
		/// </summary>
		/// <returns>The flag that indicates if lookup is in multiselect mode. By default - <value>false</value>, that is lookup is in single selection.</returns>
		[DefaultValue(false)]
		public virtual bool MultiSelectMode {
			get {
				object result = ViewState["MultiSelectMode"];
				if (result != null) {
					return (bool)result;
				}
				return _defaultMultiSelectMode;
			}
			set {
				ViewState["MultiSelectMode"] = value;
			}
		}

		#endregion

		#region Property: UseDropDownList

		/// <summary>
		/// Returns or sets value that determines whether the control uses a drop-down list.
		/// </summary>
		/// <returns>The flag that indicates if the drop-down list is used. By default - true.</returns>
		[DefaultValue(true)]
		public virtual bool UseDropDownList {
			get {
				object result = ViewState["UseDropDownList"];
				if (result != null) {
					return (bool)result;
				}
				return _defaultUseDropDownList;
			}
			set {
				ViewState["UseDropDownList"] = value;
			}
		}

		#endregion

		#region Method: .ctor

		/// <remarks/>
		public LookupEdit() {
			StringLists.Add("Norlelia.UI.WebControls.LookupEdit");
		}

		/// <summary>
		/// Initializes a new instance of the LookupEdit class by copying the value of the specified instance
		/// </summary>
		/// <param name="source">Source instance</param>
		public LookupEdit(LookupEdit source) : base(source) {

			// Only values differing from the defaults are copied, so the clone keeps defaults out
			// of its view state and meta data.
			if (source.LookupSchemaUId != _defaultLookupSchemaUId) {
				LookupSchemaUId = source.LookupSchemaUId;
			}
			if (source.LookupPageSchemaUId != _defaultLookupPageSchemaUId) {
				LookupPageSchemaUId = source.LookupPageSchemaUId;
			}
			if (source._ajaxEvents != null) {
				// The Ajax event container is copied rather than shared, so handlers added to the
				// clone do not reach the source.
				AjaxEvents = new LookupEditAjaxEvents(source._ajaxEvents);
			}
			if (source.MultiSelectMode != _defaultMultiSelectMode) {
				MultiSelectMode = source.MultiSelectMode;
			}
			if (source.UseDropDownList != _defaultUseDropDownList) {
				UseDropDownList = source.UseDropDownList;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Returns name of client script manager's XType
		/// </summary>
		/// <returns>TagClientXType. By default - "lookupedit".</returns>
		public override string XTypeName {
			get {
				return "lookupedit";
			}
		}

		/// <summary>
		/// Text of control.
		/// </summary>
		/// <returns>Text containing text. By default - <see cref="String.Empty"/>.</returns>
		public override string Text {
			get {
				return (string)ViewState["Text"] ?? string.Empty;
			}
			set {
				ViewState["Text"] = value;
			}
		}

		/// <summary>
		/// UID for selected record.
		/// </summary>
		/// <returns>Contains value. By default - <see cref="Guid.Empty"/>.</returns>
		[Bindable(true, BindingDirection.TwoWay)]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public override object Value {
			get {
				object result = ViewState["Value"];
				return result != null ? result.ValueAsType<Guid>() : Guid.Empty;
			}
			set {
				ViewState["Value"] = value;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Occurs before data is selected when LookupField is being closed
		/// </summary>
		public event LookupEditEventHandler PrepareLookupFilter {
			add {
				Events.AddHandler(_eventPrepareLookupFilter, value);
				// A new delegate is created on each add and remove; delegate equality on the same
				// target and method lets the remove detach one matching subscription.
				AjaxEvents.InternalPrepareLookupFilter.Event += new AjaxEventHandler(InternalPrepareLookupFilterHandler);
			}
			remove {
				Events.RemoveHandler(_eventPrepareLookupFilter, value);
				AjaxEvents.InternalPrepareLookupFilter.Event -= new AjaxEventHandler(InternalPrepareLookupFilterHandler);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Raises PrepareLookupFilter event
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected virtual void OnPrepareLookupFilter(LookupEditEventArgs e) {
			LookupEditEventHandler handler = (LookupEditEventHandler)Events[_eventPrepareLookupFilter];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Handles internal prepare lookup filter
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A AjaxEventArgs that contains the event data.</param>
		private void InternalPrepareLookupFilterHandler(object sender, AjaxEventArgs e) {
			var eventArgs = new LookupEditEventArgs();
			OnPrepareLookupFilter(eventArgs);
			Collection<Dictionary<string, object>> filters = eventArgs.Filters;

			// In "lookup" context the filters go to session data under the per-control user
			// context key and only the context name is sent to the browser; in any other context
			// the filters are serialized straight into the script call.
			if (string.CompareOrdinal(PrepareFilterContext, "lookup") == 0) {
				string userContextUId = UserContextUId.ToString();
				eventArgs.ParametersValue.Add("LookupFilters", filters);
				if (eventArgs.NotUseHierarchy) {
					eventArgs.ParametersValue.Add("useHierarchy", false);
				}
				// The whole parameter dictionary replaces any earlier entry for this key, so
				// filters from a previous request do not accumulate.
				UserConnection.SessionData[userContextUId] = eventArgs.ParametersValue;
				ScriptManager.AddScript("{0}.onInternalPrepareLookupFilterResponse(null, '{1}');", ClientID, "lookup");
			} else {
				ScriptManager.AddScript("{0}.onInternalPrepareLookupFilterResponse({1});",
					ClientID, Json.Serialize(Json.Serialize(filters, new ComboBoxEditFilterJsonConverter())));
			}
		}

		private string GetStringColumnSearchComparisonType() {
			string result = StringValueComparisonType.StartWith.ToString();
			// Falls back to StartWith when there is no connection or the setting is missing or
			// null; a stored number with no matching enum member gives null from Enum.GetName.
			if (UserConnection != null &&
					SysSettings.TryGetValue(UserConnection, "StringColumnSearchComparisonType", out object settingValue) &&
					settingValue != null) {
				result = Enum.GetName(typeof(StringValueComparisonType), (int)settingValue);
			}
			return result;
		}

		private string GetStringColumnSearchMinCharCount() {
			object value = null;
			// A missing setting serializes as 0, so the browser always receives a number.
			SysSettings.TryGetValue(UserConnection, "StringColumnSearchMinCharCount", out value);
			if (value != null) {
				return Json.Serialize(value);
			}
			return Json.Serialize(0);
		}

		/// <summary>
		/// Calls when component is rendered to JS
		/// </summary>
		/// <inheritdoc />
		protected override void OnBeforeClientInit(Observable sender) {
			base.OnBeforeClientInit(sender);
			Guid id;
			if (Value != null) {
				// Value always returns a Guid, so the null check always passes and Parse only sees
				// a Guid string.
				id = Guid.Parse(Value.ToString());
				// An empty Guid leaves the browser control unset instead of selecting a record
				// with an empty key.
				if (!GuidUtilities.IsEmpty(id)) {
					if (!string.IsNullOrEmpty(Text)) {
						SetValueAndText(id, Text);
					} else {
						SetValue(id.ToString());
					}
				}
			}
			// Both search settings are read when the control is rendered, so a changed system
			// setting takes effect on the next render.
			CustomConfig.Add(new ConfigItem("stringColumnSearchMinCharCount", GetStringColumnSearchMinCharCount()));
			string serializedStringComparisonType = GetStringColumnSearchComparisonType();
			CustomConfig.Add(new ConfigItem("stringColumnSearchComparisonType",
				Json.Serialize(serializedStringComparisonType)));
		}

		/// <summary>
		/// When implemented by a class, processes postback data for an ASP.NET server control.
		/// </summary>
		/// <returns>
		/// true if the postback data indicates that the PostDataChanged event has occurred; otherwise, false. 
		/// </returns>
		/// <param name="postDataKey">The key identifier for the control.
		/// </param>
		/// <param name="postCollection">The collection of all incoming name values.</param>
		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			bool result = false;
			string newValue = postCollection[ClientID + "_Value"];
			string newText = postCollection[ClientID];
			string newSourceSchemaUId = postCollection[ClientID + "_SourceSchemaUId"];
			string newPrepareFilterContext = postCollection[ClientID + "_PrepareFilterContext"];
			try {
				// Assignments below are written while view state is suspended and are undone from
				// tracking by Resume in the finally block, so a throw while parsing still leaves
				// view state resumed.
				ViewState.Suspend();

				if (newValue != null) {
					// Value always reads back as a Guid, so in multiselect mode this string
					// comparison with the encoded pairs differs unless the post holds a bare GUID
					// string, and the selection is rebuilt on nearly every post.
					if ((Value == null) || (!String.Equals(Value.ToString(), newValue))) {
						if (MultiSelectMode) {
							// The posted list replaces the selection as a whole; an empty string
							// clears it and adds nothing.
							if (SelectedValues.Count > 0) {
								SelectedValues.Clear();
							}
							if (!newValue.Equals(string.Empty)) {
								newValue = HttpUtility.HtmlDecode(newValue);
								string[] pairs = newValue.Split('&');
								for (int i = 0; i < pairs.Length; i++) {
									string[] pair = pairs[i].Split(new[] { '=' }, 2);
									if (pair.Length < 2) {
										continue;
									}
									string key = pair[0];
									string value = pair[1];
									var json = new Collection<JsonConverter>() {
											new DictionaryJsonConverter()
									};
									// Each posted value arrives HTML-encoded as
									// "key=json&key=json"; the split stops at the first '=', so
									// pair[1] holds the whole JSON part, and an entry with no '='
									// is skipped.
									var deserealize = (Dictionary<string, object>)JsonConvert.DeserializeObject(value, typeof(Dictionary<string, object>), json.ToArray());
									SelectedValues.Add(key, deserealize);
								}
							}
						} else {
							var parseValue = Guid.Empty;
							// An empty or unparsable value becomes Guid.Empty rather than failing
							// the postback, so "abc" and "" both clear the selection.
							if (newValue.Equals(string.Empty) || !Guid.TryParse(newValue, out parseValue)) {
								Value = Guid.Empty;
							} else {
								Value = parseValue;
							}
						}
						result = true;
					}
				}

				// Text changes alone also report a change, so the caller raises ValueChanged even
				// when the key is unchanged.
				if ((newText != null) && !String.Equals(Text, newText)) {
					Text = newText;
					result = true;
				}

				if (newSourceSchemaUId != null) {
					if (!String.Equals(SourceSchemaUId.ToString(), newSourceSchemaUId)) {
						var parseSourceSchemaValue = Guid.Empty;
						if (newSourceSchemaUId.Equals(string.Empty)
								|| !Guid.TryParse(newSourceSchemaUId, out parseSourceSchemaValue)) {
							SourceSchemaUId = Guid.Empty;
						} else {
							SourceSchemaUId = parseSourceSchemaValue;
						}
						result = true;
					}
				}

				if (newPrepareFilterContext != null) {
					if (!String.Equals(PrepareFilterContext, newPrepareFilterContext)) {
						PrepareFilterContext = newPrepareFilterContext;
						result = true;
					}
				}

			} finally {
				ViewState.Resume();
			}

			return result;
		}

		#region Methods: Design-Time

		/// <summary>
		/// Write valid meta data value
		/// </summary>
		/// <param name="reader">Reader object</param>
		protected override void ApplyMetaDataValue(Norlelia.Common.DataReader reader) {
			base.ApplyMetaDataValue(reader);

			switch (reader.CurrentName) {
				case LookupSchemaUIdPropertyName:
					// Meta data keys are short codes; each must match the constant used when
					// writing in WriteMetaData.
					LookupSchemaUId = reader.GetGuidValue();
					break;
				case LookupPageSchemaUIdPropertyName:
					LookupPageSchemaUId = reader.GetGuidValue();
					break;
				case MultiSelectModePropertyName:
					MultiSelectMode = reader.GetBoolValue();
					break;
				case UseDropDownListPropertyName:
					UseDropDownList = reader.GetBoolValue();
					break;
				case AjaxEventsPropertyName:
					// Ajax events are nested, so the reader steps into the object and back out to
					// keep later properties aligned.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Complete reading meta data values
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		#endregion
		/// <summary>
		/// Raises the <see cref="E:ValueChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnValueChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[_eventValueChanged];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Writes control's specific parameters.
		/// </summary>
		/// <param name="writer">Configuration Writer</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// User context UId is never empty after its getter runs, so this value is always
			// written.
			writer.WriteValue("userContextUId", UserContextUId, Guid.Empty);
			writer.WriteValue("listPrepared", ListPrepared, _defaultListPrepared);
			writer.WriteValue("lookupSchemaUId", LookupSchemaUId, _defaultLookupSchemaUId);
			writer.WriteValue("lookupPageSchemaUId", LookupPageSchemaUId, _defaultLookupPageSchemaUId);
			writer.WriteValue("multiSelectMode", MultiSelectMode, _defaultMultiSelectMode);
			writer.WriteValue("useDropDownList", UseDropDownList, _defaultUseDropDownList);
			// Selected values are written even when empty, unlike the settings above that are
			// skipped when they equal their defaults.
			writer.WriteValue("selectedValues", new LookupSelectedValuesJsonConverter(), SelectedValues);
			writer.WriteValue("selectedValuesDisplayColumnName", SelectedValuesDisplayColumnName, null);
		}

		/// <remarks/>
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this 
		/// instance.
		/// </returns>
		public override object Clone() {
			return new LookupEdit(this);
		}

		/// <summary>
		/// Clears editor value
		/// </summary>
		public override void Clear() {
			ScriptManager.AddScript("{0}.setValueAndText('','')", ClientID);
		}

		/// <inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(LookupSchemaUIdPropertyName, LookupSchemaUId, _defaultLookupSchemaUId);
			writer.WriteValue(LookupPageSchemaUIdPropertyName, LookupPageSchemaUId, _defaultLookupPageSchemaUId);
			writer.WriteValue(MultiSelectModePropertyName, MultiSelectMode, _defaultMultiSelectMode);
			writer.WriteValue(UseDropDownListPropertyName, UseDropDownList, _defaultUseDropDownList);
			// AjaxEvents is never null here because its getter creates the container, so the
			// nested object is always written.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Sets value and text to the component
		/// </summary>
		/// <param name="value">Value to set</param>
		/// <param name="text">Text to set</param>
		public virtual void SetValueAndText(Guid value, string text) {
			// Script monitoring is paused so setting Value and Text does not queue separate update
			// scripts; the single setValueAndText call below carries both.
			AllowCallbackScriptMonitoring = false;
			Value = value;
			Text = text;
			AllowCallbackScriptMonitoring = true;
			string script = "{0}.setValueAndText('{1}', {2});";
			// Text is JSON-serialized so quotes in it survive inside the script; the Guid needs
			// only plain quoting.
			ScriptManager.AddScript(script, ClientID, value.ToString(), Json.Serialize(text));
		}

		/// <summary>
		/// Clears lookup filter
		/// </summary>
		public virtual void ClearLookupFilter() {
			string userContextUId = UserContextUId.ToString();
			var parameters = UserConnection.SessionData.GetValue<Dictionary<string, object>>(userContextUId);
			// Session data is written back only when a filter entry was actually removed; other
			// parameters under the same key are kept.
			if (parameters != null && parameters.Remove("LookupFilters")) {
				UserConnection.SessionData[userContextUId] = parameters;
			}
		}

		/// <summary>
		/// Adds key-value pair of selected value to SelectedValues collection if key doesn't exist
		/// </summary>
		/// <param name="key">Specified key to store as a selected value</param>
		/// <param name="values">Values of selected entity record as a Dictionary</param>
		public virtual void AddSelectedValue(string key, object values) {
			object resultValue;
			// An existing key is left unchanged and no script is sent, so adding the same record
			// twice has no effect.
			if (!SelectedValues.TryGetValue(key, out resultValue)) {
				SelectedValues.Add(key, values);
				// Outside Ajax requests the browser gets the selection from the initial config
				// instead of a script call.
				if (Ext.IsAjaxRequest) {
					string script = "{0}.addSelectedValue('{1}', {2});";
					ScriptManager.AddScript(script, ClientID, key, Json.Serialize(
						values, new DictionaryJsonConverter()));
				}
			}
		}

		/// <summary>
		/// Sets entity schema UID for lookup edit.
		/// </summary>
		/// <param name="value">Entity schema UID.</param>
		public virtual void SetLookupSchemaUId(Guid value) {
			// Only the browser side is updated here; LookupSchemaUId in view state is not changed
			// by this method.
			ScriptManager.AddScript("{0}.lookupSchemaUId={1};", ClientID, Json.Serialize(value));
			_selectedValuesDisplayColumnName = null;
			var newSelectedValuesDisplayColumnName = SelectedValuesDisplayColumnName;
			if (newSelectedValuesDisplayColumnName != null) {
				var script = "{0}.setSelectedValuesDisplayColumnName('{1}');";
				ScriptManager.AddScript(script, ClientID, newSelectedValuesDisplayColumnName);
			}
		}

		#region IPostBackEventHandler Members

		/// <summary>
		/// When implemented by a class, raises the changed Value event.
		/// </summary>
		/// <param name="eventArgument">A <see cref="T:System.String"/> that represents an optional event argument to be passed to the handler.</param>
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) {
			OnValueChanged(EventArgs.Empty);
		}
		#endregion

		#endregion
	}

	#endregion

	#region Class: LookupEditAjaxEvents

	/// <summary>
	/// Ajax event container.
	/// </summary>
	[CLSCompliant(false)]
	[NonBindable]
	[RegisterRequiredScript("core.ui.widgets.lookupedit.js")]
	[RegisterRequiredScript("core.ui.widgets.grid.js")]
	public partial class LookupEditAjaxEvents: TextEditAjaxEvents {

		#region Constructor: Public

		/// <remarks/>
		public LookupEditAjaxEvents(BaseEditAjaxEvents source) : base(source) {}

		#endregion
	}

	#endregion

}
