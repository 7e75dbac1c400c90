/*
 * Abstract base for two-state form fields that keeps the checked flag, caption position and CSS
 * class names in view state and falls back to defaults when a key is absent. WriteInitialConfig
 * sends these properties to the client component configuration. WriteMetaData and
 * ApplyMetaDataValue store and restore the caption position under one metadata key. Value is a
 * loosely typed view of Checked. Both constructors set a 75-pixel default width and a default
 * hover class, and the copy constructor carries over the caption position only when it differs
 * from the default.
 */
#define CODE_ANALYSIS

namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[DesignModeProperty(Name = "CaptionPosition",
		Group = DesignModePropertyGroup.LAYOUT,
		FormatType = DesignModePropertyScriptFormatType.Common,
		MetaPropertyName = CaptionPositionPropertyName,
		UsageType = DesignModeUsageType.Client,
		DefValue = CheckBoxBaseCaptionPosition.Right)]
	public abstract class CheckBoxBase : Field
	{
		#region Constants: Private

		private const string CaptionPositionPropertyName = "BA2";
		private const string AjaxEventsPropertyName = "BA3";

		#endregion

		#region Public Fields

		/// <summary>
		/// Fallback caption position used by the getter, the copy constructor and both writers. A
		/// derived class can change it to alter the default in all of them.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected CheckBoxBaseCaptionPosition _defaultCaptionPosition = CheckBoxBaseCaptionPosition.Right;

		#endregion

		#region Constructors: Protected

		protected CheckBoxBase()
		{
			_defaultWidth = new Unit(75, UnitType.Pixel);
			_defaultOverCls = "x-form-check-over";
		}
		/// <summary>
		/// Copying only a non-default position keeps the key out of the copy's view state, so the
		/// copy keeps following its own default.
		/// </summary>
		protected CheckBoxBase(CheckBoxBase source)
			: base(source)
		{
			_defaultWidth = new Unit(75, UnitType.Pixel);
			_defaultOverCls = "x-form-check-over";
			if (source.CaptionPosition != _defaultCaptionPosition) {
				CaptionPosition = source.CaptionPosition;
			}
		}

		#endregion

		#region Properties: Internal

		[Description("The value that should go into the generated input element's value attribute(defaults to undefined, with no value attribute)")]
		internal virtual string InputValue
		{
			// Sent to the client as inputValue; derived classes can override it, and here it is
			// the ClientID.
			get {
				return ClientID;
			}
		}

		#endregion

		#region Properties: Public

		[CssClassProperty]
		[DefaultValue("x-form-check-over")]
		[Description("The CSS class to use when the control is hovered over (defaults to 'x-form-check-over'). Note that this class applies to both checkboxes and radio buttons and is added to the control's wrapper element.")]
		public override string OverCls
		{
			get { return (string)ViewState["OverCls"] ?? _defaultOverCls; }
			set { ViewState["OverCls"] = value; }
		}

		[DefaultValue(CheckBoxBaseCaptionPosition.Right)]
		public virtual CheckBoxBaseCaptionPosition CaptionPosition
		{
			// If nothing is stored, the field default is returned.
			get {
				object captionPosition = ViewState["CaptionPosition"];
				if (captionPosition != null) {
					return (CheckBoxBaseCaptionPosition)captionPosition;
				}
				return _defaultCaptionPosition;
			}
			set { ViewState["CaptionPosition"] = value; }
		}

		[Browsable(false)]
		[AjaxEventUpdate(MethodName = "SetValue")]
		public virtual object Value
		{
			// Maps onto Checked. The setter uses Convert.ToBoolean, so true, "True" or 1 give
			// true, null gives false, and a string such as "yes" throws.
			get { return Checked; }
			set { Checked = Convert.ToBoolean(value); }
		}

		[Bindable(true, BindingDirection.TwoWay)]
		[AjaxEventUpdate(MethodName = "SetValue")]
		[Description("True if the the checkbox should render already checked (defaults to false).")]
		[DefaultValue(false)]
		public virtual bool Checked
		{
			get {
				// A missing view state entry reads as false.
				object checkedState = ViewState["Checked"];
				return checkedState != null && (bool)checkedState;
			}
			set { ViewState["Checked"] = value; }
		}

		[CssClassProperty]
		[DefaultValue("x-form-check-checked")]
		[Description("The CSS class to use when the control is checked (defaults to 'x-form-check-checked'). Note that this class applies to both checkboxes and radio buttons and is added to the control's wrapper element.")]
		public virtual string CheckedCls
		{
			get { return (string)ViewState["CheckedCls"] ?? "x-form-check-checked"; }
			set { ViewState["CheckedCls"] = value; }
		}

		[CssClassProperty]
		[DefaultValue("x-form-check-focus")]
		[Description("The CSS class to use when the control receives input focus (defaults to 'x-form-check-focus'). Note that this class applies to both checkboxes and radio buttons and is added to the control's wrapper element.")]
		public virtual string FocusCls
		{
			get { return (string)ViewState["FocusCls"] ?? "x-form-check-focus"; }
			set { ViewState["FocusCls"] = value; }
		}

		[DefaultValue("x-form-check-down")]
		[CssClassProperty]
		[Description("The CSS class to use when the control is being actively clicked (defaults to 'x-form-check-down'). Note that this class applies to both checkboxes and radio buttons and is added to the control's wrapper element.")]
		public virtual string MouseDownCls
		{
			get { return (string)ViewState["MouseDownCls"] ?? "x-form-check-down"; }
			set { ViewState["MouseDownCls"] = value; }
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Base keys are handled first; this override only adds the caption position, parsed as an
		/// enum.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CaptionPositionPropertyName:
					CaptionPosition = reader.GetEnumValue<CheckBoxBaseCaptionPosition>();
					return;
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
			// Each value goes to the writer with the same default its getter falls back to. The
			// caption position is written through WriteValueToLower rather than WriteValue.
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("inputValue", InputValue, null);
			writer.WriteValueToLower("captionPosition", CaptionPosition, _defaultCaptionPosition);
			writer.WriteValue("checked", Checked, false);
			writer.WriteValue("checkedCls", CheckedCls, "x-form-check-checked");
			writer.WriteValue("focusCls", FocusCls, "x-form-check-focus");
			writer.WriteValue("mouseDownCls", MouseDownCls, "x-form-check-down");
		}

		public override void WriteMetaData(DataWriter writer)
		{
			// Writes the caption position under the key ApplyMetaDataValue reads, passing the
			// field default alongside.
			base.WriteMetaData(writer);
			writer.WriteValue(CaptionPositionPropertyName,
				CaptionPosition, _defaultCaptionPosition);
		}

		#endregion
	}
}
