#region Import

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities.Json;

#endregion

namespace Norlelia.UI.WebControls.Controls {
	#region Class: NumberEdit

	/// <summary>
	/// Represents a control that ties a text edit to a numeric spinner.
	/// </summary>
	[PersistChildren(false)]
	[ParseChildren(true)]
	[ValidationProperty("Text")]
	[DefaultProperty("Text")]
	[DefaultEvent("TextChanged")]
	[ControlValueProperty("Text")]
	[InstanceOf(ClassName = "Norlelia.NumberEdit")]
	[SupportsEventValidation]
	[DesignModeProperty(Name = "Margins", UsageType = DesignModeUsageType.Designer, Position = 12)]
	[DesignModeProperty(Name = "Enabled", UsageType = DesignModeUsageType.Server, Position = 16)]
	[DesignModeProperty(Name = "Hidden", UsageType = DesignModeUsageType.Server, Position = 17)]
	[DesignModeProperty(Name = "Required", UsageType = DesignModeUsageType.Designer, Position = 18)]
	[DesignModeProperty(Name = "AllowEmpty", UsageType = DesignModeUsageType.Advanced, Position = 19,
		Group = "Behaviour", DefValue = false, MetaPropertyName = AllowEmptyPropertyName)]
	[DesignModeProperty(Name = "DecimalPrecision", UsageType = DesignModeUsageType.Advanced, Position = 20,
		Group = "Behaviour", DefValue = 2, MetaPropertyName = DecimalPrecisionPropertyName)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "ValueAlign", UsageType = DesignModeUsageType.Designer, Position = 11,
		FormatType = DesignModePropertyScriptFormatType.SimpleString, Group = "Layout", DefValue = HorizontalAlign.Right,
		MetaPropertyName = ValueAlignPropertyName)]
	[DesignModeProperty(Name = "CaptionNumber", UsageType = DesignModeUsageType.Designer, Position = 5)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Server, Position = 6, ForeignPackageEditMode = ForeignPackageEditMode.View)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionPosition", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "AlignedByCaption", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Width", UsageType = DesignModeUsageType.Server, Position = 8)]
	[DesignModeGroup(Name = "Behaviour", Position = 5)]
	[DesignModeGroup(Name = "Documentation", Position = 6)]
	public class NumberEdit : BaseEdit, IPostBackEventHandler {
		#region Constants: Private

		// Short keys under which DecimalPrecision, AjaxEvents and AllowEmpty are saved in designer
		// metadata. The class attributes, ApplyMetaDataValue and WriteMetaData all use these
		// constants, so renaming one leaves values saved under the old key unread.
		private const string DecimalPrecisionPropertyName = "BH1";
		private const string AjaxEventsPropertyName = "BH2";
		private const string AllowEmptyPropertyName = "BH3";

		/// <summary>
		/// Represents the default minimum value.
		/// </summary>
		private const string DecimalMinValue = "-79228162514264337593543950335";

		/// <summary>
		/// Represents the default maximum value.
		/// </summary>
		private const string DecimalMaxValue = "79228162514264337593543950335";
		// Metadata key for ValueAlign, read and written alongside BH1 to BH3.
		private const string ValueAlignPropertyName = "BH4";

		#endregion

		#region Fields: Protected

		// Defaults that derived controls replace in their constructors. The getters fall back to
		// them and the copy constructor compares against them. _defaultAllowEmpty is never
		// assigned here, so it stays false.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultAllowEmpty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected int _defaultDecimalPrecision;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected decimal _defaultMaxValue;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected decimal _defaultMinValue;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultAllowDecimals;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected HorizontalAlign _defaultValueAlign;

		#endregion

		#region Fields: Private

		private TextEditAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="NumberEdit"/> class. 
		/// </summary>
		public NumberEdit() {
			// These must be set before any property is read, since the getters fall back to these
			// fields.
			_defaultDecimalPrecision = 2;
			_defaultMaxValue = decimal.MaxValue;
			_defaultMinValue = decimal.MinValue;
			_defaultAllowDecimals = true;
			_defaultValueAlign = HorizontalAlign.Right;
			StringLists.Add("Norlelia.UI.WebControls.NumberEdit");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NumberEdit"/> class. 
		/// </summary>
		public NumberEdit(NumberEdit source) : base(source) {
			// The defaults must be set before the comparisons below, which copy only settings that
			// differ from them.
			_defaultDecimalPrecision = 2;
			_defaultMaxValue = decimal.MaxValue;
			_defaultMinValue = decimal.MinValue;
			_defaultAllowDecimals = true;
			_defaultValueAlign = HorizontalAlign.Right;
			if (source.DecimalPrecision != _defaultDecimalPrecision) {
				DecimalPrecision = source.DecimalPrecision;
			}
			if (source.AllowEmpty != _defaultAllowEmpty) {
				AllowEmpty = source.AllowEmpty;
			}
			if (source._ajaxEvents != null) {
				// A separate events object is built from the source's rather than sharing the
				// reference.
				AjaxEvents = new TextEditAjaxEvents(source._ajaxEvents);
			}
			if (source.ValueAlign != _defaultValueAlign) {
				ValueAlign = source.ValueAlign;
			}
		}
		
		#endregion

		#region Events: Private

		// Key for the NumberChanged handler in the Events list.
		private static readonly object _eventNumberChanged = new object();

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get { return "numberedit"; }
		}

		/// <summary>
		/// Gets or sets the text value of the control.
		/// </summary>
		/// <value>String, containing the text.</value>
		[Bindable(true, BindingDirection.TwoWay)]
		[DefaultValue("")]
		public override string Text {
			get {
				// An empty control reads as an empty string. Other values use the invariant
				// culture, so 1234.5 gives "1234.5" whatever the page culture.
				return IsNull ? string.Empty : Number.ToString(NumberFormatInfo.InvariantInfo);
			}
			set {
				// Parsing and clamping happen in CheckRange(string). Empty input stores the
				// decimal.MinValue marker, and unparsable input throws InvalidCastException.
				Number = CheckRange(value);
			}
		}

		/// <summary>
		/// Gets or sets the object value of the control.
		/// </summary>
		/// <value>Object, containing a value.</value>
		[DefaultValue(null)]
		[Browsable(false)]
		public override object Value {
			get {
				return Number;
			}
			set {
				// Value must be a boxed decimal: null or a boxed int throws on unboxing instead of
				// converting.
				Number = (decimal)value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the value can be an empty string.
		/// </summary>
		/// <value>Boolean value.</value>
		[DefaultValue(false)]
		public virtual bool AllowEmpty {
			get {
				object result = ViewState["AllowEmpty"];
				return (result == null) ? _defaultAllowEmpty : (bool)result;
			}
			set {
			}
		}

		/// <summary>
		/// Gets or sets the numner.
		/// </summary>
		/// <value>Decimal value, containing the number.</value>
		[DefaultValue(typeof(decimal), DecimalMinValue)]
		[Bindable(true, BindingDirection.TwoWay)]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public virtual decimal Number {
			get {
				object result = ViewState["Number"];
				// A missing entry means empty and returns the marker. Stored values are clamped
				// again on read, so a later change to MinValue or MaxValue takes effect: with 150
				// stored and MaxValue then set to 100, this returns 100.
				return (result == null) ? decimal.MinValue : CheckRange((decimal)result);
			}
			set {
				ViewState["Number"] = CheckRange(value);
			}
		}

		/// <summary>
		/// Gets a collection of AJAX-ready events with which the object can be associated.
		/// </summary>
		/// <value>A set of objects of type <see cref="TextEditAjaxEvents"/>.
		/// </value>
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public virtual TextEditAjaxEvents AjaxEvents {
			get {
				// If ViewState tracking has already begun, the new collection must start tracking
				// too, or its later changes would not be saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new TextEditAjaxEvents(this);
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

		/// <summary>
		/// Gets or sets a value indicating whether the control allows more than one decimal point.
		/// </summary>
		/// <value>Boolean value.</value>
		[DefaultValue(true)]
		public virtual bool AllowDecimals {
			get {
				// Falls back to _defaultAllowDecimals, which FloatEdit and IntegerEdit set to
				// their own values.
				return (bool) (ViewState["AllowDecimals"] ?? _defaultAllowDecimals);
			}
			set {
				ViewState["AllowDecimals"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a negative value is allowed.
		/// </summary>
		/// <value>Boolean value.</value>
		[DefaultValue(true)]
		public virtual bool AllowNegative {
			get {
				object result = ViewState["AllowNegative"];
				// An absent entry means true; only a stored false forbids negatives.
				return result == null || (bool)result;
			}
			set {
				ViewState["AllowNegative"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the set of allowed characters on the control's input.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue("0123456789")]
		public virtual string BaseChars {
			get {
				object result = ViewState["BaseChars"];
				return (result == null) ? "0123456789" : (string)result;
			}
			set {
				ViewState["BaseChars"] = value;
			}
		}
	
		/// <summary>
		/// Gets or sets the factual precision used in the calculation of the content.
		/// </summary>
		/// <value>An integer value.</value>
		[DefaultValue(2)]
		public virtual int DecimalPrecision {
			get {
				object result = ViewState["DecimalPrecision"];
				return (result == null) ? _defaultDecimalPrecision : (int)result;
			}
			set {
				ViewState["DecimalPrecision"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the decimal separator.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue(".")]
		public virtual string DecimalSeparator {
			get {
				return (string)ViewState["DecimalSeparator"] ?? ".";
			}
			set {
				ViewState["DecimalSeparator"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the error text to display if the maximum value validation fails.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue("The maximum value for this field is {maxValue}")]
		[Localizable(true)]
		public virtual string MaxText {
			get {
				return (string)ViewState["MaxText"] ?? "The maximum value for this field is {maxValue}";
			}
			set {
				ViewState["MaxText"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum allowed content.
		/// </summary>
		/// <value>An object of type <see cref="Decimal"/>.</value>
		public virtual decimal MaxValue {
			get {
				return (decimal)(ViewState["MaxValue"] ?? _defaultMaxValue);
			}
			set {
				ViewState["MaxValue"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the error text to display if the minimum value validation fails.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue("The minimum value for this field is {minValue}")]
		[Localizable(true)]
		public virtual string MinText {
			get {
				return (string)ViewState["MinText"] ?? "The minimum value for this field is {minValue}";
			}
			set {
				ViewState["MinText"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum allowed content.
		/// </summary>
		/// <value>An object of type <see cref="Decimal"/>.</value>
		public virtual decimal MinValue {
			get {
				return (decimal)(ViewState["MinValue"] ?? _defaultMinValue);
			}
			set {
				ViewState["MinValue"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the error text to display if the content of the control fails validation.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue("{value} is not a valid number")]
		[Localizable(true)]
		public virtual string NanText {
			get {
				return (string)ViewState["NanText"] ?? "{value} is not a valid number";
			}
			set {
				ViewState["NanText"] = value;
			}
		}

		/// <summary>
		/// Gets the value of control is null.
		/// </summary>
		/// <value>Boolean value</value>
		public virtual bool IsNull {
			get { 
				// decimal.MinValue is the empty marker, so that exact value cannot be held as a
				// real number.
				return Number == decimal.MinValue;
			}
		}
		
		/// <summary>
		/// Gets or sets the default value-bound field of the content of the control.
		/// </summary>
		/// <value>One of the <see cref="HorizontalAlign"/> enumeration values, 
		/// the default value is <see cref="HorizontalAlign.Right"/>.
		/// </value>
		[DefaultValue(HorizontalAlign.Right)]
		[AjaxEventUpdate(Script = "{0}.setValueAlign({1});")]
		public virtual HorizontalAlign ValueAlign {
			get {
				object result = ViewState["ValueAlign"];
				return (result == null) ? _defaultValueAlign : (HorizontalAlign)result;
			}
			set {
				ViewState["ValueAlign"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Occurs when a control is sent to the browser.
		/// </summary>
		protected override void OnBeforeClientInit(Observable sender) {
			base.OnBeforeClientInit(sender);
			// Only a non-empty value is pushed to the client here; an empty control sends nothing.
			if (!string.IsNullOrEmpty(Text)) {
				SetValue(Text);
			}
		}

		protected override void Render(HtmlTextWriter writer) {
			// Checked at render rather than in the setters, so MinValue and MaxValue can be
			// assigned in any order during the request.
			if (MinValue > MaxValue) {
				throw new ArgumentOutOfRangeException("MinValue", "The MinValue must be less then the MaxValue.");
			}
			base.Render(writer);
		}

		protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection) {
			// Null means the field was not posted. An unchanged value returns false, so no change
			// is reported.
			string presentValue = postCollection[UniqueName];
			if (presentValue != null && !Text.Equals(presentValue)) {
				try {
					// Resume sits in finally, so it runs even if parsing throws. A posted
					// EmptyText placeholder is treated as an empty value.
					ViewState.Suspend();
					Text = presentValue.Equals((string)EmptyText) ? string.Empty : presentValue;
				} finally {
					ViewState.Resume();
				}
				return true;
			}
			return false;
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Cases must use the same keys that WriteMetaData writes; names not listed are left to
			// the base call above.
			switch (reader.CurrentName) {
				case AllowEmptyPropertyName:
					AllowEmpty = reader.GetBoolValue();
					break;
				case DecimalPrecisionPropertyName:
					DecimalPrecision = reader.GetIntValue();
					break;
				case ValueAlignPropertyName:
					ValueAlign = reader.GetEnumValue<HorizontalAlign>();
					break;
				case AjaxEventsPropertyName:
					// ReadInto and ReadOut bracket the nested object that WriteMetaData writes
					// with WriteStartObject and WriteFinishObject.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Checks the control value in <paramref name="value"/> and replace incorrect data with valid content according to 
		/// <see cref="MinValue"/> and <see cref="MaxValue"/>.
		/// </summary>
		/// <param name="value">String value to be checked.</param>
		/// <returns>An object of type <see cref="Decimal"/>.</returns>
		protected virtual decimal CheckRange(string value) {
			// Null, empty, the EmptyText placeholder and BlankText all mean empty. They yield the
			// decimal.MinValue marker without a range check.
			if (string.IsNullOrEmpty(value) || (LocalizableString)value == EmptyText || value == BlankText) {
				return decimal.MinValue;
			}
			decimal number;
			try {
				// Parsed with the invariant culture, matching the Text getter, so "1.5" reads as 1.5
				// whatever the page culture.
				number = decimal.Parse(value, CultureInfo.InvariantCulture);
			} catch (Exception e) {
				// Any parse failure, including overflow beyond the decimal range, becomes an
				// InvalidCastException. It carries only the original message, not the original
				// exception.
				throw new InvalidCastException("The Text value supplied is not a type of Decimal. " + e.Message);
			}
			return CheckRange(number);
		}

		/// <summary>
		/// Checks the control value in <paramref name="number"/> and replace incorrect data with valid content according to 
		/// <see cref="MinValue"/> and <see cref="MaxValue"/>.
		/// </summary>
		/// <param name="number">Decimal value to be checked.</param>
		/// <returns>An object of type <see cref="Decimal"/>.</returns>
		protected virtual decimal CheckRange(decimal number) {
			// The decimal.MinValue marker is let through, so empty stays empty. With MinValue 0
			// and MaxValue 100: -5 gives 0, 150 gives 100, and 42 stays 42.
			number = (MinValue > number && number != decimal.MinValue) ? MinValue : number;
			return (MaxValue < number) ? MaxValue : number;
		}

		/// <summary>
		/// Raises the number changed event. 
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnNumberChanged(EventArgs e) {
			EventHandler eventHandler = (EventHandler) Events[_eventNumberChanged];
			if (eventHandler != null) {
				eventHandler(this, e);
			}
		}
		
		#endregion

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Each value is passed with its default. These defaults must stay in step with the
			// getters' fallbacks and the DefaultValue attributes.
			writer.WriteValue("allowEmpty", AllowEmpty, _defaultAllowEmpty);
			writer.WriteValue("allowDecimals", AllowDecimals, _defaultAllowDecimals);
			writer.WriteValue("allowNegative", AllowNegative, true);
			writer.WriteValue("baseChars", BaseChars, "0123456789");
			writer.WriteValue("decimalPrecision", DecimalPrecision, _defaultDecimalPrecision);
			writer.WriteValue("decimalSeparator", DecimalSeparator, ".");
			writer.WriteValue("maxText", MaxText, "The maximum value for this field is {maxValue}");
			writer.WriteValue("maxValue", MaxValue, _defaultMaxValue);
			writer.WriteValue("minText", MinText, "The minimum value for this field is {minValue}");
			writer.WriteValue("minValue", MinValue, _defaultMinValue);
			writer.WriteValue("nanText", NanText, "{value} is not a valid number");
			writer.WriteValueToLower("valueAlign", ValueAlign, _defaultValueAlign);
		}

		/// <summary>
		/// Creates a new NumberEdit object that is a copy of the current NumberEdit object.
		/// </summary>
		/// <returns></returns>
		public override object Clone() {
			return new NumberEdit(this);
		}

		public override void Clear() {
			Number = decimal.MinValue;
		}

		#region IPostBackEventHandler Members

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) {
			// The event argument is ignored; any postback event aimed at this control raises
			// NumberChanged.
			OnNumberChanged(EventArgs.Empty);
		}

		#endregion

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Keys and defaults here must match the cases in ApplyMetaDataValue.
			writer.WriteValue(AllowEmptyPropertyName, AllowEmpty, _defaultAllowEmpty);
			writer.WriteValue(DecimalPrecisionPropertyName, DecimalPrecision, _defaultDecimalPrecision);
			writer.WriteValue(ValueAlignPropertyName, ValueAlign, _defaultValueAlign);
			// The events block is written as a nested object under BH2, which ApplyMetaDataValue
			// reads with ReadInto and ReadOut.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public virtual void SetValue(decimal value) {
			// The empty marker goes to the client as null, not as the minimum decimal.
			if (!value.Equals(decimal.MinValue)) {
				base.SetValue(value);
			} else {
				base.SetValue(null);
			}
		}
	}

	#endregion

	#region Class: FloatEdit

	/// <summary>
	/// Represents a control that ties a text edit to a numeric spinner
	/// with incorrected value of <see cref="AllowDecimals"/>.
	/// </summary>
	[PersistChildren(false)]
	[ParseChildren(true)]
	[ValidationProperty("Text")]
	[DefaultProperty("Text")]
	[DefaultEvent("TextChanged")]
	[ControlValueProperty("Text")]
	[InstanceOf(ClassName = "Norlelia.FloatEdit")]
	[SupportsEventValidation]
	[DesignModeProperty(Name = "CaptionNumber", UsageType = DesignModeUsageType.Designer, Position = 4)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Designer, Position = 5)]
	[DesignModeProperty(Name = "DecimalPrecision", UsageType = DesignModeUsageType.Server, Position = 15)]
	[DesignModeProperty(Name = "AllowEmpty", UsageType = DesignModeUsageType.Designer, Position = 19)]
	[DesignModeClass(UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Designer)]
	public class FloatEdit : NumberEdit {
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatEdit"/> class. 
		/// </summary>
		public FloatEdit() {
			// The base constructor has already run; this sets FloatEdit's fixed value.
			_defaultAllowDecimals = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatEdit"/> class. 
		/// </summary>
		public FloatEdit(NumberEdit source) : base(source) {
			_defaultAllowDecimals = true;
		}
		
		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets a value indicating whether the control allows more than one decimal point.
		/// </summary>
		/// <value>Boolean value.</value>
		public override bool AllowDecimals {
			get {
				// Returns the class default regardless of any value stored in ViewState.
				return _defaultAllowDecimals;
			}
		}

		public override string XTypeName {
			get { return "floatedit"; }
		}

		#endregion

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
		}

		/// <summary>
		/// Creates a new FloatEdit object that is a copy of the current FloatEdit object.
		/// </summary>
		/// <returns></returns>
		public override object Clone() {
			return new FloatEdit(this);
		}
	}
	#endregion

	#region Class: IntegerEdit

	/// <summary>
	/// Represents a control that ties a text edit to a numeric spinner
	/// with incorrected values of <see cref="AllowDecimals"/>, <see cref="MinValue"/>, <see cref="MaxValue"/>.
	/// </summary>
	[PersistChildren(false)]
	[ParseChildren(true)]
	[ValidationProperty("Text")]
	[DefaultProperty("Text")]
	[DefaultEvent("TextChanged")]
	[ControlValueProperty("Text")]
	[InstanceOf(ClassName = "Norlelia.IntegerEdit")]
	[SupportsEventValidation]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Designer, Position = 5)]
	[DesignModeProperty(Name = "CaptionNumber", UsageType = DesignModeUsageType.Designer, Position = 4)]
	[DesignModeClass(UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AllowEmpty", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Designer)]
	public class IntegerEdit : NumberEdit {
		#region Constants: Private

		/// <summary>
		/// Represents the default minimum value.
		/// </summary>
		private const string IntegerMinValue = "-2147483648";

		/// <summary>
		/// Represents the default maximum value.
		/// </summary>
		private const string IntegerMaxValue = "2147483647";
		
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerEdit"/> class. 
		/// </summary>
		public IntegerEdit() {
			// Runs after the NumberEdit constructor and replaces its decimal range with the int
			// range. It also turns off decimals by default.
			_defaultMaxValue = int.MaxValue;
			_defaultMinValue = int.MinValue;
			_defaultAllowDecimals = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerEdit"/> class. 
		/// </summary>
		public IntegerEdit(IntegerEdit source) : base(source) {
			// Set after base(source), which copies only precision, AllowEmpty, events and
			// alignment; their defaults are the same in both classes.
			_defaultMaxValue = int.MaxValue;
			_defaultMinValue = int.MinValue;
			_defaultAllowDecimals = false;
		}
		
		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets a value indicating whether the control allows more than one decimal point.
		/// </summary>
		/// <value>Boolean value.</value>
		public override bool AllowDecimals {
			// Returns the class default, false, ignoring ViewState.
			get { return _defaultAllowDecimals; }
		}

		/// <summary>
		/// Get value, that determine if Number is empty.
		/// </summary>
		public override bool IsNull {
			get { 
				// int.MinValue is the empty marker here, matching the fallback in Number, so
				// -2147483648 cannot be held as a value. The decimal.MinValue that empty input
				// stores also reads as empty.
				return Number == int.MinValue || Number == decimal.MinValue;
			}
		}

		/// <summary>
		/// Gets or sets the numner.
		/// </summary>
		/// <value>Decimal value, containing the number.</value>
		[DefaultValue(typeof(decimal), IntegerMinValue)]
		[Bindable(true, BindingDirection.TwoWay)]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public override decimal Number {
			get {
				object result = ViewState["Number"];
				// A missing entry returns int.MinValue, the marker IsNull checks. Stored values
				// are re-clamped to the int range or to any narrower MinValue and MaxValue.
				return (result == null) ? int.MinValue : CheckRange((decimal)result);
			}
			set {
				ViewState["Number"] = CheckRange(value);
			}
		}

		public override string XTypeName {
			get { return "integeredit"; }
		}

		#endregion

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
		}

		/// <summary>
		/// Creates a new IntegerEdit object that is a copy of the current IntegerEdit object.
		/// </summary>
		/// <returns></returns>
		public override object Clone() {
			return new IntegerEdit(this);
		}
	}

	#endregion
}
