/*
 * Server-side color edit field, rendered as a client component of type "coloredit", that adds a
 * display mode and Ajax event handlers to BaseEdit. The display mode lives in view state with a
 * field default and goes to the client configuration as displayMode. It is also stored in metadata
 * beside a nested Ajax events object, and ApplyMetaDataValue reads both back under the same keys.
 * Before client init, any non-empty Text is passed to SetValue. ColorPaletteAjaxEvents is a
 * handler collection whose single Select event reaches the client configuration only once it
 * differs from its default.
 */
#define CODE_ANALYSIS

namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Text.RegularExpressions;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	/// <summary>
	/// Basic Color Edit
	/// </summary>
	[DesignModeProperty(Name = "Caption",
		UsageType = DesignModeUsageType.Server,
		ForeignPackageEditMode = ForeignPackageEditMode.NotEditable,
		Position = 2
		)]
	[DesignModeProperty(Name = "AjaxEvents",
		UsageType = DesignModeUsageType.Client,
		MetaPropertyName = AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Designer)]
	[DesignModeClass(UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "Width",
		Position = 8,
		UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "DisplayMode",
		Group = DesignModePropertyGroup.APPEARANCE,
		DefValue = ColorEditDisplayMode.Color,
		MetaPropertyName = DisplayModePropertyName,
		UsageType = DesignModeUsageType.Designer,
		FormatType = DesignModePropertyScriptFormatType.Enum,
		ClientScriptFormat = "{0}.setDisplayMode({1});")]
	[DefaultProperty("Text")]
	[DefaultEvent("TextChanged")]
	[ValidationProperty("Text")]
	[ControlValueProperty("Text")]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[SupportsEventValidation]
	[Description("Basic number field.")]
	[InstanceOf(ClassName = "Norlelia.ColorEdit")]
	[DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Required", UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "CaptionColor",
		Position = 3,
		UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "CaptionNumber",
		Position = 4, UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "Image",
		UsageType = DesignModeUsageType.Designer,
		Position = 5)]
	[DesignModeProperty(Name = "CaptionPosition",
		UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionVerticalAlign",
		UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "AlignedByCaption",
		UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "Margins",
		Position = 12,
		UsageType = DesignModeUsageType.Designer)]
	[DesignModeProperty(Name = "Enabled",
		Position = 16,
		UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden",
		Position = 17,
		UsageType = DesignModeUsageType.Server)]
	public class ColorEdit : BaseEdit
	{
		#region Constants: Private

		private const string DisplayModePropertyName = "BE1";
		private const string AjaxEventsPropertyName = "BE2";

		#endregion

		#region Fields: Public

		// Not assigned in this class, so it holds the enum's default value unless a derived class
		// sets it. The getter, the copy constructor and both writers compare against it.
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected ColorEditDisplayMode _defaultDisplayMode;

		#endregion

		#region Constructors: Public

		public ColorEdit() {}

		// DisplayMode is copied only when it differs from the default, so an unset source leaves
		// the copy's view state empty. Ajax handlers are copied only if the source had created
		// them.
		public ColorEdit(ColorEdit source)
			: base(source) {
			if (source.DisplayMode != _defaultDisplayMode) {
				DisplayMode = source.DisplayMode;
			}
			if (source._ajaxEvents != null) {
				AjaxEvents = new TextEditAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Fields: Private

		private TextEditAjaxEvents _ajaxEvents;

		#endregion

		#region Properties: Public

		public override string XTypeName
		{
			get { return "coloredit"; }
		}

		[DefaultValue(ColorEditDisplayMode.Color)]
		public ColorEditDisplayMode DisplayMode
		{
			// If nothing is stored, the field default is returned.
			get {
				var tmp = ViewState["DisplayMode"];
				if (tmp != null) {
					return (ColorEditDisplayMode)tmp;
				}
				return _defaultDisplayMode;
			}
			set { ViewState["DisplayMode"] = value; }
		}
		
		[NotifyParentProperty(true)]
		[Description("Server-side Ajax EventHandlers")]
		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual TextEditAjaxEvents AjaxEvents
		{
			// Creates the collection on first read, binds it to this control and starts view-state
			// tracking if tracking is already on, so edits after this point are saved.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new TextEditAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor; rebinds the copied collection to this control with the
			// same setup the getter does.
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

		protected override void OnBeforeClientInit(Observable sender)
		{
			base.OnBeforeClientInit(sender);
			// Base init runs first; a null or empty Text skips SetValue.
			if (!String.IsNullOrEmpty(Text)) {
				SetValue(Text);
			}
		}

		// After the base keys are handled, reads the display mode as an enum and steps into the
		// nested Ajax events object so the collection can read its entries.
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DisplayModePropertyName:
					DisplayMode = reader.GetEnumValue<ColorEditDisplayMode>();
					return;
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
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
			base.WriteInitialConfig(writer, owner);
			// displayMode is passed with the field default, the same value WriteMetaData uses.
			writer.WriteValue("displayMode", DisplayMode, _defaultDisplayMode);
		}

		public override object Clone()
		{
			return new ColorEdit(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(DisplayModePropertyName, DisplayMode, _defaultDisplayMode);
			// Reading AjaxEvents creates it if needed, so this block is written on every call.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	/// <summary>
	/// Handler collection with one Select event. The event is created lazily and is written to the
	/// client configuration only when it is not in its default state.
	/// </summary>
	public class ColorPaletteAjaxEvents : ComponentBaseAjaxEvents
	{
		#region Constructors: Public

		public ColorPaletteAjaxEvents(WebControl parentControl)
			: base(parentControl) {}
		public ColorPaletteAjaxEvents(ColorPaletteAjaxEvents source)
			: base(source) {}

		#endregion

		#region Fields: Private

		private ComponentAjaxEvent _select;

		#endregion

		#region Properties: Public

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(0, "el", typeof(Component), "this")]
		[NotifyParentProperty(true)]
		[Description("Fires when a color is selected")]
		public virtual ComponentAjaxEvent Select
		{
			// Created on first read and bound to this collection.
			get { return _select ?? (_select = new ComponentAjaxEvent(this)); }
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// A default Select writes nothing. Otherwise "el", the argument named by
			// ListenerArgument, is appended to the argument list, and the event is written as
			// "select" through a converter whose EventName is "Select", with ConfigOwner as owner.
			if (!Select.IsDefault) {
				Select.ArgumentList.AddRange(new[] { "el" });
				var converter = new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
					EventName = "Select"
				};
				writer.WriteValue("select", converter, Select, null, ConfigOwner);
			}
		}

		#endregion
	}
}
