/*
 * Holds a date and time value for a page, edited on the client through a date part and a time
 * part, plus a collection of tool buttons that are kept as child controls. Almost every setting
 * lives in ViewState and has a fallback, and WriteInitialConfig passes those same fallbacks as
 * defaults when it writes the client configuration. On postback, LoadPostData reads the posted
 * date and time fields, parses them according to Kind and the format strings, and stores the
 * result in SelectedDate. Metadata is written by WriteMetaData and read back in two phases:
 * ApplyMetaDataValue collects tool UIds, then CompleteApplyingMetaDataValues resolves them into
 * ToolButton controls once all page controls exist. Setter methods such as SetValue or SetMinValue
 * only queue client scripts.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespace

	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Collections.Specialized;
    using System.Web;
	using System.Linq;
	using Norlelia.Core;
	using Newtonsoft.Json;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using System.Web.UI.WebControls;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region DateTimeEdit Class

	/// <summary>
	/// DateTimeEdit is a contentContainer that include DateEdit and TimeEdit controls.
	/// </summary>
	[Description("DateTimeEdit is a contentContainer that include DateEdit and TimeEdit controls.")]
	[InstanceOf(ClassName = "Norlelia.DateTimeEdit")]
	[PageDesigner(typeof(ToolButtonFieldControlPageDesigner))]
	[DesignModeClass(DefProperty = "Caption", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Caption", Position = 2, UsageType = DesignModeUsageType.Server,
		FormatType = DesignModePropertyScriptFormatType.CultureInfo,
		ForeignPackageEditMode = ForeignPackageEditMode.InCreation)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.ClientOnly, Position = 3)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 5, UsageType = DesignModeUsageType.ClientOnly)]
	[DesignModeProperty(Name = "DataSource", Position = 14, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", Position = 15, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Kind", Position = 16, UsageType = DesignModeUsageType.Server,
		Group = "Behaviour", MetaPropertyName = KindPropertyName, DefValue = DateTimeValueKind.Unspecified)]
	[DesignModeProperty(Name = "Width", Position = 8)]
	[DesignModeProperty(Name = "CaptionPosition", Position = 9, UsageType = DesignModeUsageType.Server,
		DefValue = CaptionPosition.Left)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", Position = 10, UsageType = DesignModeUsageType.ClientOnly)]
	[DesignModeProperty(Name = "AlignedByCaption", Position = 11, UsageType = DesignModeUsageType.ClientOnly)]
	[DesignModeProperty(Name = "Margins", Position = 12, UsageType = DesignModeUsageType.ClientOnly)]
	[DesignModeProperty(Name = "Enabled", Position = 17, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", Position = 18, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Required", Position = 18, UsageType = DesignModeUsageType.ClientOnly)]
	[DesignModeProperty(Name = "AllowEmpty", Position = 20, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Tools", UsageType = DesignModeUsageType.Client, MetaPropertyName =
			ToolsPropertyName, InnerProperty = true)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Client,
		MetaPropertyName = AjaxEventsPropertyName)]
	public class DateTimeEdit : CompositeLayoutControl, IPostBackEventHandler, IContainerControl
	{
		#region Constants

		// Key for SelectionChanged handlers in the inherited Events list. It is static, so adding,
		// removing and raising handlers all use the same key in every instance.
		private static readonly object _eventSelectionChanged = new object();

		// Metadata key for Kind. ApplyMetaDataValue and WriteMetaData use it, and so does the Kind
		// DesignModeProperty attribute, so all three must stay equal.
		private const string KindPropertyName = "AQ1";

		// Metadata key for the nested tools object, whose children carry the UIds of the tool
		// buttons.
		private const string ToolsPropertyName = "AQ2";

		// Prefix for each tool entry inside the tools object. WriteMetaData appends a 1-based
		// index to it. The reader ignores entry names and reads only the Guid values.
		private const string ToolUIdPropertyName = "AQ3";

		// Metadata key for the nested object holding the server-side Ajax event handlers.
		private const string AjaxEventsPropertyName = "AQ4";
		#endregion

		#region Fields

		// Tool UIds read from metadata and waiting to be resolved in
		// CompleteApplyingMetaDataValues. It stays null until a tools entry is read.
		private Collection<Guid> _toolsUIds;

		#endregion

		#region Protected properties

		// Kind returned when ViewState holds none. Kind is compared against it when written to the
		// client config and to metadata.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected DateTimeValueKind _defaultKind = DateTimeValueKind.Unspecified;

		// Fallback for SelectedDate when ViewState holds none, and the value Value stores when its
		// input cannot be parsed.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected DateTime _defaultValue = DateTime.MinValue;
		#endregion

		#region Konstructors

		// Adds two string list names to the inherited StringLists collection.
		public DateTimeEdit() {
			StringLists.Add("Norlelia.UI.WebControls.Common");
			StringLists.Add("Norlelia.UI.WebControls.DateTime");
		}

		// Copy constructor used by Clone. Kind is copied only when it differs from the default, so
		// an unchanged Kind stays out of the copy's ViewState. Other ViewState-backed properties
		// of this class, such as the formats and limits, are not copied here, and the tool items
		// are copied later by CloneChildControls.
		public DateTimeEdit(DateTimeEdit source)
			: base(source) {
			if (source.Kind != _defaultKind) {
				Kind = source.Kind;
			}
			// Reading Tools creates a collection with a fresh UId and ID. These two lines replace
			// them with the source's identifiers.
			Tools.ID = source.Tools.ID;
			Tools.UId = source.Tools.UId;
			// Reads the field rather than the property, so a source that never touched AjaxEvents
			// does not get a collection created for it.
			if (source._ajaxEvents != null) {
				AjaxEvents = new CompositeLayoutControlAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties

		[DefaultValue("")]
		internal string DateAltFormatsProxy {
			// Converts the .NET alternative formats to the format notation the client expects. An
			// empty value stays empty.
			get {
				return !string.IsNullOrEmpty(DateAltFormats)
					? NetToPHPDateFormatStringJsonConverter.FormatNetToPHP(DateAltFormats)
					: string.Empty;
			}
		}

		[DefaultValue("")]
		internal string TimeAltFormatsProxy {
			get {
				return !string.IsNullOrEmpty(TimeAltFormats)
					? NetToPHPDateFormatStringJsonConverter.FormatNetToPHP(TimeAltFormats)
					: string.Empty;
			}
		}

		// Type name this control reports for its client-side counterpart.
		public override string XTypeName {
			get {
				return "datetimeedit";
			}
		}

		#endregion

		#region Public implementation

		[DefaultValue(typeof(DateTime), "")]
		[Browsable(false)]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public object Value {
			// Untyped access to SelectedDate. A string is first parsed with ParseExact against
			// DateFormat in the current culture. Any failure, including the one an empty
			// DateFormat causes, falls back to a culture-based Parse. If that also throws
			// ArgumentNullException or FormatException, the field default is stored. A DateTime is
			// stored unchanged. Any other type, including null, stores the field default.
			get {
				return SelectedDate;
			}
			set {
				DateTime valueDate = _defaultValue;
				if (value is string) {
					try {
						valueDate = DateTime.ParseExact((string)value, DateFormat, GeneralResourceStorage.CurrentCulture);
					} catch {
						try {
							valueDate = DateTime.Parse((string)value, GeneralResourceStorage.CurrentCulture);
						} catch (ArgumentNullException) {
						} catch (FormatException) {
						}
					}
				} else if (value is DateTime) {
					valueDate = (DateTime)value;
				}
				SelectedDate = valueDate;
			}
		}

		[System.ComponentModel.Bindable(true, BindingDirection.TwoWay)]
		[Description("Gets or sets the current selected date of " +
			"the DatePicker. Accepts and returns a DateTime object.")]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public virtual DateTime SelectedDate {
			get {
				// An unset value reads as _defaultValue, which is DateTime.MinValue unless a
				// subclass changes it.
				return (DateTime)(ViewState["SelectedDate"] ?? _defaultValue);
			}
			set {
				ViewState["SelectedDate"] = value;
			}
		}

		[Description("The tooltip to display when the date falls on a" +
			" disabled day (defaults to 'Disabled').")]
		[DefaultValue("")]
		public virtual string DateFormat {
			get {
				// Empty, not null, when unset. LoadPostData then uses the culture's short date
				// pattern instead.
				return (string)ViewState["DateFormat"] ?? string.Empty;
			}
			set {
				ViewState["DateFormat"] = value;
			}
		}

		[Description("The default time format string which can" +
			" be overriden for localization support. The format must be valid" +
			" according to Date.parseDate (defaults to '').")]
		[DefaultValue("")]
		public virtual string TimeFormat {
			get {
				// Empty when unset, and LoadPostData then uses the culture's short time pattern.
				return (string)ViewState["TimeFormat"] ?? string.Empty;
			}
			set {
				ViewState["TimeFormat"] = value;
			}
		}

		[DefaultValue(DateTimeValueKind.Unspecified)]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public DateTimeValueKind Kind {
			get {
				// Decides which posted fields LoadPostData parses: date only, time only, or
				// whichever are present.
				object value = ViewState["Kind"];
				return value != null ? (DateTimeValueKind)value : _defaultKind;
			}
			set {
				ViewState["Kind"] = value;
			}
		}

		[Description("Gets a value indicating whether " +
			"the SelectedDate is [Null]. There is no DateTime Null value in .NET, " +
			"so DateTime.MinValue is returned to represent [Null].")]
		public virtual bool IsNull {
			get {
				// Compares with DateTime.MinValue itself, not _defaultValue. If a subclass sets
				// another default, an unset SelectedDate is therefore not reported as null.
				return SelectedDate == DateTime.MinValue;
			}
		}

		[DefaultValue("")]
		[Description("Multiple date formats separated by \" | \" to try when parsing a user input value " +
			"and it doesn't match the defined format ('MM/dd/yyyy|MM-dd-yy|MM-dd-yyyy|MM/dd|MM-dd|dd').")]
		public virtual string DateAltFormats {
			// Stored as .NET format strings. DateAltFormatsProxy converts them when the client
			// config is written.
			get {
				return (string)ViewState["DateAltFormats"] ?? string.Empty;
			}
			set {
				ViewState["DateAltFormats"] = value;
			}
		}

		[Description("Multiple date formats separated by \" | \" to try when parsing a user input value" +
			" and it doesn't match the defined format (defaults to 'm/d/Y|m-d-y|m-d-Y|m/d|m-d|d').")]
		[DefaultValue("")]
		public virtual string TimeAltFormats {
			get {
				return (string)ViewState["TimeAltFormats"] ?? string.Empty;
			}
			set {
				ViewState["TimeAltFormats"] = value;
			}
		}

		[Description("An array of \"dates\" to disable, as strings. These strings will be used to build" +
			" a dynamic regular expression so they are very powerful.")]
		[TypeConverter(typeof(System.Web.UI.WebControls.StringArrayConverter))]
		[DefaultValue(null)]
		public virtual string[] DisabledDates {
			get {
				// Null when unset, which is also the default passed for it to the client config
				// writer.
				object obj = ViewState["DisabledDates"];
				return (obj != null) ? (string[])obj : null;
			}
			set {
				ViewState["DisabledDates"] = value;
			}
		}

		[Description("The tooltip text to display when the date falls on" +
			" a disabled date (defaults to 'Disabled').")]
		[DefaultValue("")]
		public virtual string DisabledDatesText {
			get {
				return (string)ViewState["DisabledDatesText"] ?? string.Empty;
			}
			set {
				ViewState["DisabledDatesText"] = value;
			}
		}

		[TypeConverter(typeof(IntArrayConverter))]
		[DefaultValue(null)]
		[Description("An array of days to disable, 0 based. For" +
			" example, [0, 6] disables Sunday and Saturday (defaults to null).")]
		public virtual int[] DisabledDays {
			get {
				object obj = ViewState["DisabledDays"];
				// Null when unset. The writer receives null as the default for this array.
				return (obj != null) ? (int[])obj : null;
			}
			set {
				ViewState["DisabledDays"] = value;
			}
		}

		[Bindable(true)]
		[Description("The maximum allowed date.")]
		public virtual DateTime MaxDate {
			get {
				var value = ViewState["MaxDate"];
				// A stored value is returned in every case. When unset, it reads as
				// DateTime.MaxValue outside design mode. In design mode the condition is false
				// when unset, so it reads as DateTime.MinValue.
				return value != null || !DesignMode ? (DateTime)(value ?? DateTime.MaxValue) : DateTime.MinValue;
			}
			set {
				ViewState["MaxDate"] = value;
			}
		}

		[Bindable(true)]
		[Description("The minimum allowed date.")]
		public virtual DateTime MinDate {
			get {
				// Unset reads as DateTime.MinValue, the same value passed as the default for
				// minValue in the client config.
				return (DateTime)(ViewState["MinDate"] ?? DateTime.MinValue);
			}
			set {
				ViewState["MinDate"] = value;
			}
		}

		[Description("An array of textual day names which" +
			" can be overriden for localization support (defaults to Date.dayNames).")]
		[DefaultValue(null)]
		[TypeConverter(typeof(System.Web.UI.WebControls.StringArrayConverter))]
		public virtual string[] DayNames {
			get {
				object obj = ViewState["DayNames"];
				return (obj != null) ? (string[])obj : null;
			}
			set {
				ViewState["DayNames"] = value;
			}
		}

		[DefaultValue(null)]
		[Description("An array of textual month names which" +
		" can be overriden for localization support (defaults to Date.monthNames).")]
		[TypeConverter(typeof(System.Web.UI.WebControls.StringArrayConverter))]
		public virtual string[] MonthNames {
			get {
				object obj = ViewState["MonthNames"];
				return (obj != null) ? (string[])obj : null;
			}
			set {
				ViewState["MonthNames"] = value;
			}
		}

		[DefaultValue(-1)]
		[Description("Day index at which the week should begin," +
			" 0-based (defaults to 0, which is Sunday).")]
		public virtual int StartDay {
			get {
				object obj = ViewState["StartDay"];
				// -1 marks that no start day was set. The same value is the default passed to the
				// config writer.
				return (obj != null) ? (int)obj : -1;
			}
			set {
				ViewState["StartDay"] = value;
			}
		}

		[Description("The number of minutes between each time value in the list (defaults to 15).")]
		[DefaultValue(15)]
		public virtual int Increment {
			get {
				object obj = ViewState["Increment"];
				// 15 when unset, matching the default given to the config writer.
				return (obj != null) ? (int)obj : 15;
			}
			set {
				ViewState["Increment"] = value;
			}
		}

		[Description("TimeControlWidth (defaults to 100).")]
		[DefaultValue(100)]
		public virtual int TimeControlWidth {
			get {
				object obj = ViewState["TimeControlWidth"];
				// 100 when unset, matching the default given to the config writer.
				return (obj != null) ? (int)obj : 100;
			}
			set {
				ViewState["TimeControlWidth"] = value;
			}
		}

		[Description("The maximum allowed time. Can be either a Javascript date object or a string date" +
			" in a valid format (defaults to null).")]
		[DefaultValue("")]
		public virtual string TimeMaxValue {
			get {
				return (string)ViewState["TimeMaxValue"] ?? string.Empty;
			}
			set {
				ViewState["TimeMaxValue"] = value;
			}
		}

		[Description("The minimum allowed time. Can be either a Javascript date object or a string date in" +
			" a valid format (defaults to null).")]
		[DefaultValue("")]
		public virtual string TimeMinValue {
			get {
				return (string)ViewState["TimeMinValue"] ?? string.Empty;
			}
			set {
				ViewState["TimeMinValue"] = value;
			}
		}

		#region AjaxEventHandlers

		// Backing field for AjaxEvents. It is created on first read of the property or assigned by
		// the copy constructor.
		private CompositeLayoutControlAjaxEvents _ajaxEvents;

		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description("Server-side Ajax EventHandlers")]
		public virtual CompositeLayoutControlAjaxEvents AjaxEvents {
			get {
				// Creates the collection lazily and binds its owners to this control. If this
				// control already tracks ViewState, the new collection starts tracking too, so its
				// later changes can be saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new CompositeLayoutControlAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (this.IsTrackingViewState) {
						((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor to adopt a collection built from another control's
			// events. It re-parents the collection to this control and starts tracking when this
			// control already tracks.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (this.IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		[DefaultValue("")]
		[Editor("System.Web.UI.Design.WebControls.RegexTypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[Description("A custom validation function to be called during field validation" +
			" (defaults to null). If available, this function will be called only after the basic validators" +
			" all return true, and will be passed the current field value" +
			" and expected to return boolean true if the value is valid or a string" +
			" error message if invalid.")]
		public virtual string DateValidator {
			get {
				// Read from and written to the ViewState key "Validator". Empty means no
				// validator, and empty is the default passed to the config writer.
				return (string)ViewState["Validator"] ?? string.Empty;
			}
			set {
				ViewState["Validator"] = value;
			}
		}

		[DefaultValue("")]
		[Editor("System.Web.UI.Design.WebControls.RegexTypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[Description("A custom validation function to be called during field validation (defaults to null). If available," +
			" this function will be called only after the basic validators all" +
			" return true, and will be passed the" +
			" current field value and expected to return boolean true if the value is valid or" +
			" a string error message if invalid.")]
		public virtual string TimeValidator {
			get {
				return (string)ViewState["TimeValidator"] ?? string.Empty;
			}
			set {
				ViewState["TimeValidator"] = value;
			}
		}

		[DefaultValue(false)]
		[Description("True to enable the proxying of key events for the HTML " +
			"input field (defaults to false)")]
		public virtual bool EnableKeyEvents {
			get {
				object value = ViewState["EnableKeyEvents"];
				// Unset reads as false.
				return ((value != null) && ((bool)value));
			}
			set {
				ViewState["EnableKeyEvents"] = value;
			}
		}

		#region NestedAttributes

		// Backing field for Tools, created on first read of the property.
		private ToolButtonCollection _tools;

		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ToolButtonCollection Tools {
			get {
				// First access creates the collection with a new Guid and an ID of "c" followed by
				// that Guid in 32-digit form without hyphens. It then wires the add, insert and
				// remove hooks, so each change made through Tools keeps Controls and LazyItems in
				// step.
				if (_tools == null) {
					_tools = new ToolButtonCollection();
					_tools.UId = Guid.NewGuid();
					_tools.ID = "c" + _tools.UId.ToString("N");
					_tools.AfterItemAdd += AfterItemAdd;
					_tools.AfterItemInsert += AfterItemInsert;
					_tools.AfterItemRemove += AfterItemRemove;
				}
				return _tools;
			}
		}

		#endregion

		#endregion

		#region Protected implementation

		protected virtual void OnSelectionChanged(EventArgs e) {
			// Looks up handlers by the shared key and calls them if any are registered.
			// RaisePostBackEvent calls this method.
			var handler = (EventHandler)Events[_eventSelectionChanged];
			if (handler != null) {
				handler(this, e);
			}
		}

		#endregion

		#region Events

		[Description("Fires when the SelectedDate property has been changed")]
		public event EventHandler SelectionChanged {
			// Handlers live in the inherited Events list under the static key rather than in a
			// delegate field.
			add {
				Events.AddHandler(_eventSelectionChanged, value);
			}
			remove {
				Events.RemoveHandler(_eventSelectionChanged, value);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			// Called once per metadata entry with the reader positioned on it. The base class
			// handles its own keys first, and keys not matched here are left to it.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case KindPropertyName:
					Kind = reader.GetEnumValue<DateTimeValueKind>();
					break;
				case AjaxEventsPropertyName:
					// Enters the nested object, lets the event collection read its content, then
					// leaves the object so the reader is back at this control's level.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ToolsPropertyName:
					// Starts a new list each time this entry is read. The loop walks every child
					// of the tools object until the reader returns a null or empty name, keeping
					// only the Guid values. The tools are not looked up yet because they may not
					// have been loaded at this point.
					_toolsUIds = new Collection<Guid>();
					for (string elementName = reader.ReadInto(); !string.IsNullOrEmpty(elementName);
						elementName = reader.Read()) {
						var toolUid = reader.GetGuidValue();
						_toolsUIds.Add(toolUid);
					}
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			// Runs after all metadata entries have been applied. When UIds were collected, Tools
			// is cleared and refilled in stored order. A UId that resolves to no control, or to a
			// control that is not a ToolButton, is skipped. With no collected UIds, Tools is left
			// unchanged.
			base.CompleteApplyingMetaDataValues();
			if (_toolsUIds != null && _toolsUIds.Count > 0) {
				Tools.Clear();
				foreach (var toolUId in _toolsUIds) {
					var tool = FindPageControlByUId(toolUId) as ToolButton;
					if (tool != null) {
						Tools.Add(tool);
					}
				}
			}
		}

		protected override void CloneChildControls(PageControl source) {
			// Copies each tool of the source with the ToolButton copy constructor. Adding the
			// copies through Tools fires AfterItemAdd, so they also become child controls. A
			// source that is not a DateTimeEdit makes the cast throw.
			var typedSource = (DateTimeEdit)source;
			foreach (ToolButton tool in typedSource.Tools) {
				Tools.Add(new ToolButton(tool));
			}
		}

		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			// The posted fields are named after ClientID with "_Date" and "_Time" suffixes. When
			// both are absent, the method returns false and SelectedDate is untouched. Otherwise
			// it returns true, even if parsing fails.
			string dateValue = postCollection[ClientID + "_Date"];
			string timeValue = postCollection[ClientID + "_Time"];
			if (dateValue == null && timeValue == null) {
				return false;
			}
			string stringToParce = string.Empty;
			var currentFormat = string.Empty;
			var dateFormatDefault = GeneralResourceStorage.CurrentCulture.DateTimeFormat.ShortDatePattern;
			var timeFormatDefault = GeneralResourceStorage.CurrentCulture.DateTimeFormat.ShortTimePattern;
			// For Unspecified, a date and time that are both non-empty are joined with a space.
			// Their format uses DateFormat and TimeFormat only when both are set. For example,
			// with DateFormat set and TimeFormat empty, the format is the culture's short date
			// pattern, a space, and its short time pattern. If only one field has text, only that
			// field's format is used.
			switch (Kind) {
				case DateTimeValueKind.Unspecified:
					bool isDateValue = !string.IsNullOrEmpty(dateValue);
					bool isTimeValue = !string.IsNullOrEmpty(timeValue);
					if (isDateValue && isTimeValue) {
						stringToParce = dateValue + ' ' + timeValue;
						currentFormat = string.IsNullOrEmpty(DateFormat) || string.IsNullOrEmpty(TimeFormat)
							? dateFormatDefault + ' ' + timeFormatDefault
							: DateFormat + ' ' + TimeFormat;
					} else if (isDateValue) {
						stringToParce = dateValue;
						currentFormat = string.IsNullOrEmpty(DateFormat) ? dateFormatDefault : DateFormat;
					} else if (isTimeValue) {
						stringToParce = timeValue;
						currentFormat = string.IsNullOrEmpty(TimeFormat) ? timeFormatDefault : TimeFormat;
					}
					break;
				case DateTimeValueKind.Date:
					// Only the date field is parsed and any posted time is ignored. A missing date
					// field gives null, which becomes DateTime.MinValue below.
					stringToParce = dateValue;
					currentFormat = string.IsNullOrEmpty(DateFormat) ? dateFormatDefault : DateFormat;
					break;
				case DateTimeValueKind.Time:
					stringToParce = timeValue;
					currentFormat = string.IsNullOrEmpty(TimeFormat) ? timeFormatDefault : TimeFormat;
					break;
			}
			// An empty string, or any exception from ParseExact, stores DateTime.MinValue. Resume
			// sits in the outer finally, so it runs after Suspend even if the fallback assignment
			// throws.
			try {
				try {
					ViewState.Suspend();
					SelectedDate = string.IsNullOrEmpty(stringToParce)
						? DateTime.MinValue
						: DateTime.ParseExact(stringToParce, currentFormat, GeneralResourceStorage.CurrentCulture);
				} catch {
					SelectedDate = DateTime.MinValue;
				}
			} finally {
				ViewState.Resume();
			}
			return true;
		}

		protected virtual void AfterItemAdd(ToolButton item) {
			// The Contains checks keep an item from being added twice to Controls or LazyItems
			// when it is already there.
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		protected virtual void AfterItemInsert(int index, ToolButtonBase item) {
			// Inserts at the same index in both lists. An item already present keeps its current
			// position.
			if (!Controls.Contains(item)) {
				Controls.AddAt(index, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(index, item);
			}
		}

		protected virtual void AfterItemRemove(ToolButtonBase item) {
			// Only LazyItems is updated here, and Controls is left as it is.
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}
		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// Each value is written with the default the property itself uses. The base
			// configuration is written first.
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("dateAltFormats", DateAltFormatsProxy, string.Empty);
			writer.WriteValue("timeAltFormats", TimeAltFormatsProxy, string.Empty);
			// Writes SelectedDate through Value with the date converter. Date and time formats are
			// converted from .NET notation by their converter.
			writer.WriteValue("value", new CtorDateTimeJsonConverter(), Value, _defaultValue);
			writer.WriteValue("dateFormat", new NetToPHPDateFormatStringJsonConverter(), DateFormat, string.Empty);
			writer.WriteValue("timeFormat", new NetToPHPDateFormatStringJsonConverter(), TimeFormat, string.Empty);
			// Kind is written in lower case.
			writer.WriteValueToLower("kind", Kind, _defaultKind);
			writer.WriteValue("timeAltFormats", TimeAltFormatsProxy, string.Empty);
			writer.WriteValue("disabledDates", new StringArrayJsonConverter(), DisabledDates, null);
			writer.WriteValue("disabledDatesText", DisabledDatesText, string.Empty);
			writer.WriteValue("disabledDays", new IntArrayJsonConverter(), DisabledDays, null);
			writer.WriteValue("maxValue", new CtorDateTimeJsonConverter(), MaxDate, DateTime.MaxValue);
			writer.WriteValue("minValue", new CtorDateTimeJsonConverter(), MinDate, DateTime.MinValue);
			writer.WriteValue("dayNames", new StringArrayJsonConverter(), DayNames, null);
			writer.WriteValue("monthNames", new StringArrayJsonConverter(), MonthNames, null);
			writer.WriteValue("startDay", StartDay, -1);
			writer.WriteValue("increment", Increment, 15);
			writer.WriteValue("timeControlWidth", TimeControlWidth, 100);
			writer.WriteValue("dateValidator", new RawStringJsonConverter(), DateValidator, string.Empty);
			writer.WriteValue("timeValidator", new RawStringJsonConverter(), TimeValidator, string.Empty);
			writer.WriteValue("enableKeyEvents", EnableKeyEvents, false);
			// Writes the tool collection through the item collection converter.
			writer.WriteValue("toolsConfig", new ItemCollectionJsonConverter(), Tools, null);
		}

		public override object Clone() {
			// Delegates to the copy constructor. CloneChildControls copies the tool items.
			return new DateTimeEdit(this);
		}

		public override void WriteMetaData(Norlelia.Common.DataWriter writer) {
			// Writes the same keys that ApplyMetaDataValue reads. Kind is written against its
			// default, and Ajax events go into their own nested object.
			base.WriteMetaData(writer);
			writer.WriteValue(KindPropertyName, Kind, _defaultKind);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			writer.WriteStartObject(ToolsPropertyName);
			// Tool entries are keyed by the prefix plus a 1-based index. Three tools give the
			// indices 1, 2 and 3. On reading, only the order of the UId values matters.
			int index = 1;
			foreach (ToolButton tool in Tools) {
				writer.WriteValue(ToolUIdPropertyName + index, tool.UId.ToString(), string.Empty);
				index++;
			}
			writer.WriteFinishObject();
		}

		#region Method: AddItem

		public override void AddItem(PageControl pageControl) {
			// Goes through Tools so the add hook runs. A control that is not a ToolButton makes
			// the cast throw.
			Tools.Add((ToolButton)pageControl);
		}

		#endregion

		#region Method: InsertItem

		public override void InsertItem(int index, PageControl pageControl) {
			// Goes through Tools so AfterItemInsert places the item at the same index in Controls
			// and LazyItems.
			Tools.Insert(index, (ToolButton)pageControl);
		}

		#endregion

		#region Method: RemoveItem

		public override void RemoveItem(PageControl pageControl) {
			// Goes through Tools so AfterItemRemove drops the item from LazyItems.
			Tools.Remove((ToolButton)pageControl);
		}

		#endregion

		public void Clear() {
			// Resets the server value to the null marker and queues a client-side clear call for
			// this control's ClientID.
			SelectedDate = DateTime.MinValue;
			AddScript("{0}.clear()", ClientID);
		}

		[Description("The minimum allowed date. Can be either a Javascript date object or a string date" +
			" in a valid format (defaults to null).")]
		public virtual void SetMinValue(DateTime minDate) {
			// Only queues a client script. MinDate in ViewState is not changed, so configuration
			// written later still uses MinDate.
			string script = "{0}.setMinValue({1});";
			AddScript(script, ClientID, Json.Serialize(minDate, new CtorDateTimeJsonConverter()));
		}

		[Description("The minimum allowed date. Can be either a Javascript date object or a string date" +
			" in a valid format (defaults to null).")]
		public virtual void SetMinDate(DateTime minDate) {
			// Alias that forwards to SetMinValue.
			SetMinValue(minDate);
		}

		[Description("The maximum allowed date. Can be either a Javascript date object or a string date" +
			" in a valid format (defaults to null).")]
		public virtual void SetMaxValue(DateTime maxDate) {
			// Only queues a client script. MaxDate in ViewState is not changed.
			string script = "{0}.setMaxValue({1});";
			AddScript(script, ClientID, Json.Serialize(maxDate, new CtorDateTimeJsonConverter()));
		}

		[Description("The maximum allowed date. Can be either a Javascript date object or a string date" +
			" in a valid format (defaults to null).")]
		public virtual void SetMaxDate(DateTime maxDate) {
			// Alias that forwards to SetMaxValue.
			SetMaxValue(maxDate);
		}

		public virtual void SetValue(DateTime value) {
			// Queues a client setValue call through ScriptManager. SelectedDate on the server is
			// not changed.
			string script = "{0}.setValue({1});";
			ScriptManager.AddScript(script, ClientID, Json.Serialize(value, new CtorDateTimeJsonConverter()));
		}


		#endregion

		#region Interface IPostBackEventHandler

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) {
			// Every postback aimed at this control raises SelectionChanged, and the event argument
			// is not used.
			OnSelectionChanged(EventArgs.Empty);
		}

		#endregion Interface IPostBackEventHandler

	}
	#endregion

}
