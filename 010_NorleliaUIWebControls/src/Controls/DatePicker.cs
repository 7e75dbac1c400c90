namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Norlelia.Common.Json;

	/// <summary>
	/// Компонент элемент пользовательского интефейса DatePicker.
	/// </summary>
	[DesignModeClass(UsageType = DesignModeUsageType.Server)]
	[InstanceOf(ClassName = "Norlelia.DatePicker")]
	[Description("DatePicker")]
	public class DatePicker : LayoutControl, IPostBackDataHandler
	{
		#region Constants

		/// <summary>
		/// Metadata path for ajax events value.
		/// </summary>
		private const string AjaxEventsPropertyName = "EP1";

		#endregion

		#region Fields: Private

		private DatePickerAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Create new instance.
		/// </summary>
		public DatePicker() {
			StringLists.Add("Norlelia.UI.WebControls.DateTime");
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">Copy source.</param>
		public DatePicker(DatePicker source) : base(source) {
			// Ajax events are copied only when the source has created them. Otherwise the copy
			// creates them lazily on first access.
			if (source._ajaxEvents != null) {
				_ajaxEvents = new DatePickerAjaxEvents(source._ajaxEvents);
				_ajaxEvents.InitOwners(this);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The XType name of a class that represents this control.
		/// </summary>
		public override string XTypeName => "datepicker";

		/// <summary>
		///  Gets or sets the current selected date of the DatePicker. Accepts and returns a DateTime object.
		/// <see cref="SelectedDate"/>
		/// </summary>
		[AjaxEventUpdate(MethodName = "SetValue")]
		[Browsable(false)]
		public virtual object Value {
			get {
				return SelectedDate;
			}
			set {
				// Any input that cannot be read as a date leaves MinValue, and MinValue is what
				// gets stored. This covers null, other types and unparseable strings.
				DateTime dateTimeValue = DateTime.MinValue;
				if (value is string) {
					try {
						// With an empty DateFormat, ParseExact throws a FormatException, so the
						// culture's general Parse below is used instead.
						dateTimeValue = DateTime.ParseExact((string)value, DateFormat,
							GeneralResourceStorage.CurrentCulture);
					} catch {
						try {
							dateTimeValue = DateTime.Parse((string)value, GeneralResourceStorage.CurrentCulture);
						} catch {
							// do nothing
						}
					}
				} else if (value is DateTime) {
					dateTimeValue = (DateTime)value;
				}
				SelectedDate = dateTimeValue;
			}
		}

		/// <summary>
		///  Gets or sets the current selected date of the DatePicker. Accepts and returns a DateTime object.
		/// </summary>
		[Description("Gets or sets the current selected date of the DatePicker. Accepts and returns a DateTime object.")]
		[AjaxEventUpdate(MethodName = "SetValue")]
		[Bindable(true, BindingDirection.TwoWay)]
		public virtual DateTime SelectedDate {
			get {
				object value = ViewState["SelectedDate"];
				if (value != null) {
					return (DateTime)value;
				}
				// MinValue stands for "no date selected" when nothing is stored.
				return DateTime.MinValue;
			}
			set {
				ViewState["SelectedDate"] = value;
			}
		}

		/// <summary>
		/// If specified, a hidden form field with this name is dynamically generated to store the fieldís data
		/// value(defaults to the underlying DOM elementís name).
		/// Required for the comboís value to automatically post during a form submission.
		/// </summary>
		[Description("If specified, a hidden form field with this name is dynamically generated to store the field's data value (defaults to the underlying DOM element's name). Required for the combo's value to automatically post during a form submission.")]
		[DefaultValue("")]
		public virtual string HiddenName {
			get {
				// Derived from ClientID. LoadPostData reads the same ClientID + "_Value" key, so
				// the two must stay in step.
				return ClientID + "_Value";
			}
		}

		/// <summary>
		/// Gets or sets the date format string.
		/// </summary>
		[DefaultValue("")]
		[Description("The tooltip to display when the date falls on a disabled day (defaults to 'Disabled').")]
		public virtual string DateFormat {
			get {
				// An empty format makes LoadPostData fall back to the culture's short date
				// pattern.
				return ((string)ViewState["DateFormat"]) ?? string.Empty;
			}
			set {
				ViewState["DateFormat"] = value;
			}
		}

		/// <summary>
		/// An array of "dates" to disable, as strings.
		/// These strings will be used to build a dynamic regular expression so they are very powerful.
		/// </summary>
		[Description("An array of \"dates\" to disable, as strings. These strings will be used to build a dynamic regular expression so they are very powerful.")]
		[TypeConverter(typeof(StringArrayConverter))]
		[DefaultValue(null)]
		public virtual string[] DisabledDates {
			get {
				object value = ViewState["DisabledDates"];
				if (value != null) {
					return (string[])value;
				}
				return null;
			}
			set {
				ViewState["DisabledDates"] = value;
			}
		}

		/// <summary>
		/// Gets or sets an array of days to disable, 0 based. For example, [0, 6] disables Sunday and Saturday(defaults null).
		/// </summary>
		[Description("An array of days to disable, 0 based. For example, [0, 6] disables Sunday and Saturday (defaults to null).")]
		[TypeConverter(typeof(IntArrayConverter))]
		[DefaultValue(null)]
		public virtual int[] DisabledDays {
			get {
				object value = ViewState["DisabledDays"];
				if (value != null) {
					return (int[])value;
				}
				return null;
			}
			set {
				ViewState["DisabledDays"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum allowed date.
		/// </summary>
		[Description("The maximum allowed date.")]
		[Bindable(true)]
		public virtual DateTime MaxDate {
			get {
				object maxDateViewStateValue = ViewState["MaxDate"];
				// An unset MaxDate reports MinValue in design mode but MaxValue at run time.
				if (maxDateViewStateValue == null && DesignMode) {
					return DateTime.MinValue;
				}
				if (maxDateViewStateValue != null) {
					return (DateTime)maxDateViewStateValue;
				}
				return DateTime.MaxValue;
			}
			set {
				ViewState["MaxDate"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum allowed date.
		/// </summary>
		[Description("The minimum allowed date.")]
		[Bindable(true)]
		public virtual DateTime MinDate {
			get {
				object value = ViewState["MinDate"];
				if (value != null) {
					return (DateTime)value;
				}
				return DateTime.MinValue;
			}
			set {
				ViewState["MinDate"] = value;
			}
		}

		/// <summary>
		/// Textual day names which can be overriden for localization support(defaults to Date.dayNames).
		/// </summary>
		[Description("An array of textual day names which can be overriden for localization support (defaults to Date.dayNames).")]
		[TypeConverter(typeof(StringArrayConverter))]
		[DefaultValue(null)]
		public virtual string[] DayNames {
			get {
				object value = ViewState["DayNames"];
				if (value != null) {
					return (string[])value;
				}
				return null;
			}
			set {
				ViewState["DayNames"] = value;
			}
		}

		/// <summary>
		/// Gets or sets Textual month names which can be overriden for localization support(defaults to Date.monthNames).
		/// </summary>
		[Description("An array of textual month names which can be overriden for localization support (defaults to Date.monthNames).")]
		[DefaultValue(null)]
		[TypeConverter(typeof(StringArrayConverter))]
		public virtual string[] MonthNames {
			get {
				object value = ViewState["MonthNames"];
				if (value != null) {
					return (string[])value;
				}
				return null;
			}
			set {
				ViewState["MonthNames"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a day index at which the week should begin, 0-based(defaults to 0,  which is Sunday).
		/// </summary>
		[Description("Day index at which the week should begin, 0-based (defaults to 0, which is Sunday).")]
		[DefaultValue(-1)]
		public virtual int StartDay {
			get {
				object value = ViewState["StartDay"];
				if (value != null) {
					return (int)value;
				}
				// -1 means unset. It matches the DefaultValue attribute and the default passed for
				// "startDay" in WriteInitialConfig.
				return -1;
			}
			set {
				ViewState["StartDay"] = value;
			}
		}

		/// <summary>Encapsulates dynamically created EventHandlers for this component.</summary>
		[Description("Server-side Ajax EventHandlers")]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public virtual DatePickerAjaxEvents AjaxEvents {
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new DatePickerAjaxEvents(this);
					// Owners are set before tracking starts. If ViewState is already being
					// tracked, the new object starts tracking too, so later changes to it are
					// saved.
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
		}
#endregion

		#region Methods: Private
		/// <summary>
		/// The ajax events are a nested object under EP1, matching WriteStartObject in
		/// WriteMetaData. The reader steps into it, reads it and steps out.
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

		#region Methods: Protected

		/// <summary>Override default protected method.</summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// When implemented by a class, processes postback data for an ASP.NET server control.
		/// </summary>
		/// <param name="postDataKey">
		/// The key identifier for the control.
		/// </param>
		/// <param name="postCollection">
		/// The collection of all incoming name values.
		/// </param>
		/// <returns>
		/// A Boolean value of <c>true</c> if the server control's state changes as a result of the postback;
		///  otherwise <c>false</c>.
		/// </returns>
		protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			// Reads the HiddenName field rather than postDataKey. If the field is missing from the
			// post, the current date is kept and false is returned.
			string value = postCollection[ClientID + "_Value"];
			if (value == null) {
				return false;
			}
			string shortDatePattern = GeneralResourceStorage.CurrentCulture.DateTimeFormat.ShortDatePattern;
			// Example: an empty DateFormat under a culture whose short pattern is "dd.MM.yyyy"
			// parses the posted text with "dd.MM.yyyy".
			string format = string.IsNullOrEmpty(DateFormat) ? shortDatePattern : DateFormat;

			try {
				// The finally block makes sure Resume runs even when parsing throws.
				ViewState.Suspend();
				SelectedDate = DateTime.ParseExact(value, format, GeneralResourceStorage.CurrentCulture);
			} catch {
				// Empty or unparseable posted text clears the date to MinValue instead of failing
				// the request.
				SelectedDate = DateTime.MinValue;
			} finally {
				ViewState.Resume();
			}
			// Returns true whenever the field was posted, even if the date did not change.
			// RaisePostDataChangedEvent does nothing.
			return true;
		}

		/// <summary>
		/// When implemented by a class, retrieves the postback data for server control.
		/// </summary>
		/// <map cref="IPostBackDataHandler" />
		protected virtual void RaisePostDataChangedEvent() {
			
		}

		#endregion
		
		#region Methods: Public

		/// <inheritdoc cref="Component.WriteInitialConfig" />
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			
			// Value returns SelectedDate, so MinValue is sent when no date is selected.
			writer.WriteValue("value", new CtorDateTimeJsonConverter(), Value);
			writer.WriteValue("hiddenName", HiddenName, string.Empty);
			writer.WriteValue("dateFormat", new NetToPHPDateFormatStringJsonConverter(), DateFormat, string.Empty);
			writer.WriteValue("disabledDates", new StringArrayJsonConverter(), DisabledDates);
			writer.WriteValue("disabledDays", new IntArrayJsonConverter(), DisabledDays);
			// MaxDate and MinDate are passed without a default value, unlike dateFormat and
			// startDay.
			writer.WriteValue("maxValue", new CtorDateTimeJsonConverter(), MaxDate);
			writer.WriteValue("minValue", new CtorDateTimeJsonConverter(), MinDate);
			writer.WriteValue("dayNames", new StringArrayJsonConverter(), DayNames);
			writer.WriteValue("monthNames", new StringArrayJsonConverter(), MonthNames);
			writer.WriteValue("startDay", StartDay, -1);
		}

		/// <inheritdoc cref="Control.Clone" />
		public override object Clone() {
			return new DatePicker(this);
		}

		/// <inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Reading AjaxEvents creates it when absent, so the EP1 object is always written.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		
		#endregion
		
		#region Implements: IPostBackDataHandler

		/// <map cref="LoadPostData" />
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
			// The explicit implementation forwards to the protected virtual method so subclasses
			// can override postback handling.
			return LoadPostData(postDataKey, postCollection);
		}

		/// <map cref="RaisePostDataChangedEvent" />
		void IPostBackDataHandler.RaisePostDataChangedEvent() {
			RaisePostDataChangedEvent();
		}

		#endregion
	}
}
