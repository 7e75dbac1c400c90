/*
 * Server-side base for a layout container control that keeps its layout settings in ViewState and
 * falls back to protected per-instance default fields when a key is unset. The same settings
 * travel three ways: ApplyMetaDataValue reads them by short meta names and WriteMetaData writes
 * them back under those names, WriteInitialConfig emits them as client configuration, and the copy
 * constructor copies only the ones that differ from the defaults. The default fields are the
 * common reference point for all three paths, so a subclass that changes a default shifts what
 * counts as unset everywhere. Methods such as SetImage and BeginContentUpdate act on the client by
 * queuing script through ScriptManager, keyed by ClientID.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Controls
{
	// Design-mode metadata for the layout: each property entry sets its group, position, default
	// and, where given, the MetaPropertyName that matches one of the AU constants below.
	// ParseChildren(true, "Items") makes ASP.NET parse inner markup into the Items property. The
	// two change-handler entries tie Direction's value Horizontal to HorizontalAlign and Vertical
	// to VerticalAlign with the SetDefault action. Defaults declared here ("0 0 0 0", Top, Left,
	// Vertical, 0) mirror the initial values of the protected default fields, so changing one
	// without the other makes the designer and the server disagree.
	[DefaultProperty("Items"), ParseChildren(true, "Items"),
	InstanceOf(ClassName = "Norlelia.ControlLayout"), 
	DesignModePropertyAttribute(
		Name = "Caption",
		DefValue = "",
		ForeignPackageEditMode = ForeignPackageEditMode.None
	),
	DesignModePropertyAttribute(
		Name = "Collapsed",
		Group = "Behaviour",
		Position = 1,
		DefValue = false,
		MetaPropertyName = "AU1"
	),
	DesignModePropertyAttribute(
		 Name = "VerticalAlign",
		 Group = "ElementsLayout",
		 UsageType = DesignModeUsageType.ServerAndClient,
		 Position = 2,
		 MetaPropertyName = "AU10",
		 FormatType = DesignModePropertyScriptFormatType.Bool,
		 ClientScriptFormat = "{0}.setAlign({1});",
		 DefValue = ControlLayoutVerticalAlign.Top
	 ),
	DesignModePropertyAttribute(
		 Name = "Height",
		 Position = 1,
		 UsageType = DesignModeUsageType.Server
	 ),
	DesignModeGroupAttribute(
		Name = "ElementsLayout",
		Position = 4
	),
	DesignModeGroupAttribute(
		Name = "Alignment",
		Position = 5
	),
	DesignModeGroupAttribute(
		Name = "Size",
		Position = 6
	),
	DesignModeGroupAttribute(
		Name = "Behaviour",
		Position = 7
	),
	//Свойства находящиеся вне группы
	DesignModePropertyAttribute(
		Name = "CaptionVerticalAlign",
		Position = 8,
		DefValue = System.Web.UI.WebControls.VerticalAlign.NotSet
	),
	//ElementsLayout
	DesignModePropertyAttribute(
		Name = "MaxCaptionWidth",
		Group = "ElementsLayout",
		Position = 7,
		UsageType = DesignModeUsageType.ServerAndClient,
		DefValue = 0,
		MetaPropertyName = "AU15"
	),
	DesignModePropertyAttribute(
		Name = "CaptionPosition",
		Group = "ElementsLayout",
		Position = 6,
		UsageType = DesignModeUsageType.ServerAndClient,
		MetaPropertyName = "AU4",
		FormatType = DesignModePropertyScriptFormatType.Int,
		DefValue = CaptionPosition.None
	),
	DesignModePropertyAttribute(
		Name = "DisplayStyle",
		Group = "Appearance",
		Position = 2,
		FormatType = DesignModePropertyScriptFormatType.Int,
		MetaPropertyName = "AU5",
		DefValue = ControlLayoutDisplayStyle.None
	),
	DesignModePropertyAttribute(
		Name = "Direction",
		Group = "ElementsLayout",
		Position = 1,
		MetaPropertyName = "AU6",
		FormatType = DesignModePropertyScriptFormatType.Int,
		DefValue = Direction.Vertical
	),
	DesignModePropertyAttribute(
		Name = "HasHeader",
		Group = "Appearance",
		Position = 3,
		DefValue = false,
		UsageType = DesignModeUsageType.None,
		MetaPropertyName = "AU7"
	),
	DesignModePropertyAttribute(
		Name = "IsCollapsible",
		Group = "Appearance",
		Position = 4,
		DefValue = false,
		MetaPropertyName = "AU8"
	),//Behaviour
	DesignModePropertyAttribute(
		Name = "CollapseMode",
		Group = "Behaviour",
		Position = 29,
		UsageType = DesignModeUsageType.None
	),
	DesignModePropertyAttribute(
		Name = "FitHeightByContent",
		MetaPropertyName = "AU9",
		FormatType = DesignModePropertyScriptFormatType.Bool,
		ClientScriptFormat = "{0}.setFitHeightByContent({1});",
		Group = "Layout",
		Position = 2,
		DefValue = false
	),
	DesignModePropertyAttribute(
		Name = "HorizontalAlign",
		Group = "ElementsLayout",
		Position = 3,
		UsageType = DesignModeUsageType.ServerAndClient,
		MetaPropertyName = "AU11",
		FormatType = DesignModePropertyScriptFormatType.Bool,
		ClientScriptFormat = "{0}.setAlign({1});",
		DefValue = ControlLayoutHorizontalAlign.Left
	),
	DesignModePropertyAttribute(
		Name = "DefaultMargins",
		Group = "ElementsLayout",
		Position = 5,
		UsageType = DesignModeUsageType.ServerAndClient,
		DefValue = "0 0 0 0",
		Editor = "xtype=dimensionedit",
		MetaPropertyName = "AU12",
		FormatType = DesignModePropertyScriptFormatType.Int
	),
	DesignModePropertyAttribute(
		Name = "Padding",
		Group = "ElementsLayout",
		Position = 4,
		UsageType = DesignModeUsageType.ServerAndClient,
		DefValue = "0 0 0 0",
		Editor = "xtype=dimensionedit",
		MetaPropertyName = "AU13",
		FormatType = DesignModePropertyScriptFormatType.Int
	),
	DesignModePropertyAttribute(
		Name = "AutoScroll",
		Group = "Behaviour",
		Position = 16,
		UsageType = DesignModeUsageType.ServerAndClient,
		DefValue = false,
		MetaPropertyName = "AU14"
	),
	DesignModePropertyChangeHandlerAttribute(
		Name = "Direction.ChangeHandler.Horizontal",
		Action = DesignModePropertyChangeHandlerAction.SetDefault,
		Property = "Direction",
		Values = "Horizontal",
		DependedProperties = "HorizontalAlign",
		ActionValue = false
	),
	DesignModePropertyChangeHandlerAttribute(
		Name = "Direction.ChangeHandler.Vertical",
		Action = DesignModePropertyChangeHandlerAction.SetDefault,
		Property = "Direction",
		Values = "Vertical",
		DependedProperties = "VerticalAlign",
		ActionValue = false
	),
	DesignModeProperty(
		Name = "Cls",
		UsageType = DesignModeUsageType.None
	),
	DesignModeProperty(
		Name = "Image",
		Position = 5,
		Group = "Appearance",
		ValuesProvider = "ControlImageProvider",
		UsageType = DesignModeUsageType.ServerAndClient,
		Editor = "xtype=controlimageedit;dataProvider=controlimagedataprovider",
		FormatType = DesignModePropertyScriptFormatType.Int,
		ClientScriptFormat = "{0}.setImage({1});"
	),
	DesignModeProperty(
		Name = "Edges",
		Position = 6,
		UsageType = DesignModeUsageType.ServerAndClient
	),
	DesignModeProperty(
		Name = "HasSplitter",
		Position = 7,
		UsageType = DesignModeUsageType.ServerAndClient
	),
	DesignModeProperty(
		Name = "SplitterSize",
		Position = 8,
		UsageType = DesignModeUsageType.ServerAndClient
	),
	DesignModeProperty(
		Name = "Width",
		Position = 3,
		UsageType = DesignModeUsageType.Server
	)]
	public abstract class ControlLayoutBase : Container
	{
		#region Fields: Protected

		// Default fields: each property getter returns its field while its ViewState key is unset,
		// the copy constructor compares against them, and WriteMetaData and WriteInitialConfig
		// pass them beside the current values. They are protected instance fields so a subclass
		// can give its own defaults.
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected CaptionPosition _defaultCaptionPosition = CaptionPosition.None;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected ControlLayoutDisplayStyle _defaultDisplayStyle = ControlLayoutDisplayStyle.None;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Direction _defaultDirection = Direction.Vertical;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultHasHeader;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsCollapsible;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultFitHeightByContent;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected ControlLayoutVerticalAlign _defaultVerticalAlign = ControlLayoutVerticalAlign.Top;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected ControlLayoutHorizontalAlign _defaultHorizontalAlign = ControlLayoutHorizontalAlign.Left;

		// Four space-separated numbers, the same format the DefaultMargins and Padding properties
		// hold and the designer's dimensionedit editor edits.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultDefaultMargins = "0 0 0 0";

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultPadding = "0 0 0 0";

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultAutoScroll;

		// Zero is the fallback MaxCaptionWidth and the value WriteMetaData and WriteInitialConfig
		// pair it with.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected int _defaultMaxCaptionWidth = 0;
		#endregion

		#region Constants: Private

		// Short names used as keys in the metadata stream; ApplyMetaDataValue switches on them and
		// WriteMetaData writes under them, so a renamed key here breaks reading of data written
		// with the old one. AU1 to AU15 match the MetaPropertyName values in the class attributes.
		private const string CollapsedPropertyName = "AU1";
		private const string CaptionPositionPropertyName = "AU4";
		private const string DisplayStylePropertyName = "AU5";
		private const string DirectionPropertyName = "AU6";
		private const string HasHeaderPropertyName = "AU7";
		private const string IsCollapsiblePropertyName = "AU8";
		private const string FitHeightByContentPropertyName = "AU9";
		private const string VerticalAlignPropertyName = "AU10";
		private const string HorizontalAlignPropertyName = "AU11";
		private const string DefaultMarginsPropertyName = "AU12";
		private const string PaddingPropertyName = "AU13";
		private const string AutoScrollPropertyName = "AU14";
		private const string MaxCaptionWidthPropertyName = "AU15";
		// Cls is written and read under this key although the Cls design-mode entry declares no
		// MetaPropertyName.
		private const string ClsPropertyName = "AU16";
		// Key of the nested object holding the image's own metadata, written with WriteStartObject
		// and read with ReadInto/ReadOut.
		private const string ControlImagePropertyName = "AU17";
		#endregion

		#region Constructors: Protected

		// Overrides the inherited size defaults so a new layout falls back to 400 by 50 pixels.
		protected ControlLayoutBase()
		{
			_defaultWidth = new Unit(400, UnitType.Pixel);
			_defaultHeight = new Unit(50, UnitType.Pixel);
		}

		// Copy constructor: after the base copy it sets only those properties whose source value
		// differs from this instance's default, so default-valued settings leave their ViewState
		// keys empty and keep falling back to the default fields. The comparison uses the defaults
		// as they stand when this body runs, which is before any subclass constructor body.
		protected ControlLayoutBase(ControlLayoutBase source) : base(source)
		{
			// Same 400 by 50 pixel size defaults as the parameterless constructor; the base copy
			// constructor does not set them here.
			_defaultWidth = new Unit(400, UnitType.Pixel);
			_defaultHeight = new Unit(50, UnitType.Pixel);
			// Builds a new ControlImage from the source's image instead of assigning the source's
			// reference.
			Image = new ControlImage(source.Image);
			if (source.FitHeightByContent != _defaultFitHeightByContent) {
				FitHeightByContent = source.FitHeightByContent;
			}
			if (source.Direction != _defaultDirection) {
				Direction = source.Direction;
			}
			if (source.DisplayStyle != _defaultDisplayStyle) {
				DisplayStyle = source.DisplayStyle;
			}
			// Collapsed and _defaultCollapsed are inherited members, compared the same way as this
			// class's own settings.
			if (source.Collapsed != _defaultCollapsed) {
				Collapsed = source.Collapsed;
			}
			if (source.MaxCaptionWidth != _defaultMaxCaptionWidth) {
				MaxCaptionWidth = source.MaxCaptionWidth;
			}
			if (source.CaptionPosition != _defaultCaptionPosition) {
				CaptionPosition = source.CaptionPosition;
			}
			if (source.HasHeader != _defaultHasHeader) {
				HasHeader = source.HasHeader;
			}
			if (source.IsCollapsible != _defaultIsCollapsible) {
				IsCollapsible = source.IsCollapsible;
			}
			if (source.VerticalAlign != _defaultVerticalAlign) {
				VerticalAlign = source.VerticalAlign;
			}
			if (source.HorizontalAlign != _defaultHorizontalAlign) {
				HorizontalAlign = source.HorizontalAlign;
			}
			if (source.DefaultMargins != _defaultDefaultMargins) {
				DefaultMargins = source.DefaultMargins;
			}
			if (source.Padding != _defaultPadding) {
				Padding = source.Padding;
			}
			if (source.AutoScroll != _defaultAutoScroll) {
				AutoScroll = source.AutoScroll;
			}
			// Cls and _defaultCls are also inherited; Cls is copied here alongside the layout
			// settings.
			if (source.Cls != _defaultCls) {
				Cls = source.Cls;
			}
		}
		#endregion

		#region Properties: Public

			
		// Name of the client-side type this control is created as.
		public override string XTypeName 
		{
			get
			{
				return "controllayout";
			}
		}
		#endregion
		#region Properties: Public
		/// <summary>
		/// Item collection
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerDefaultProperty), Browsable(true),
		Description("Items Collection")]
		public override ItemsCollection<Component> Items {
			// Creates the collection on first access and hooks the add, insert and remove handlers
			// exactly once, since later calls reuse _items. SingleItemMode is copied at that
			// moment only.
			get {
				if (_items == null) {
					_items = new ItemsCollection<Component>();
					_items.AfterItemAdd += AfterItemAdd;
					_items.AfterItemInsert += AfterItemInsert;
					_items.AfterItemRemove += AfterItemRemove;
					_items.SingleItemMode = SingleItemMode;
				}
				return _items;
			}
		}
		private Utilities.ItemsCollection<Component> _items;

		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet),
		NotifyParentProperty(true)]
		public override LocalizableString Caption
		{
			// Reads through GetCaption instead of base.Caption, while the setter still stores into
			// base.Caption.
			get { return GetCaption(); }
			set { base.Caption = value; }
		}

		[NotifyParentProperty(true),
		AjaxEventUpdate(MethodName = "SetImage"),
		TypeConverter(typeof(ControlImageConverter))]
		public ControlImage Image {
			// Never returns null: an unset or null ViewState entry is replaced by a new empty
			// ControlImage and stored, so later reads return the same instance.
			get { 
				if (ViewState["Image"] == null) {
					ViewState["Image"] = new ControlImage();
				}
				return (ControlImage)ViewState["Image"]; 
			}
			set { ViewState["Image"] = value; }
		}

		[DefaultValue(typeof(int), "0")]
		public virtual int MaxCaptionWidth {
			// Unset ViewState falls back to _defaultMaxCaptionWidth, which is 0 unless a subclass
			// changes it.
			get {
				var value = ViewState["MaxCaptionWidth"];
				return (value == null) ? _defaultMaxCaptionWidth : (int)value;
			}
			set { ViewState["MaxCaptionWidth"] = value; }
		}

		[DefaultValue(CaptionPosition.None)]
		public virtual CaptionPosition CaptionPosition {
			get {
				var position = ViewState["CaptionPosition"];
				return (position == null) ? _defaultCaptionPosition : (CaptionPosition)position;
			}
			set { ViewState["CaptionPosition"] = value; }
		}

		[DefaultValue(ControlLayoutDisplayStyle.None), AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual ControlLayoutDisplayStyle DisplayStyle {
			get {
				var value = ViewState["DisplayStyle"];
				return (value == null) ? _defaultDisplayStyle : (ControlLayoutDisplayStyle)value;
			}
			set { ViewState["DisplayStyle"] = value; }
		}

		[DefaultValue(false)]
		public virtual bool IgnoreCaption {
			// No default field backs this flag; unset means false, and WriteInitialConfig compares
			// it with a literal false.
			get {
				var value = ViewState["IgnoreCaption"];
				return value != null && (bool)value;
			}
			set { ViewState["IgnoreCaption"] = value; }
		}

		[DefaultValue(Direction.Vertical), AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual Direction Direction {
			get {
				var value = ViewState["Direction"];
				return (value == null) ? _defaultDirection : (Direction)value;
			}
			set { ViewState["Direction"] = value; }
		}

		[DefaultValue(false)]
		public virtual bool HasHeader {
			get {
				var value = ViewState["HasHeader"];
				return (value == null) ? _defaultHasHeader : (bool)value;
			}
			set { ViewState["HasHeader"] = value; }
		}

		[NotifyParentProperty(true), DefaultValue(false),
		Description("True to make the control collapsible and have the expand/collapse toggle button rendered into the header" + " (defaults to false).")]
		public virtual bool IsCollapsible {
			get {
				var value = ViewState["IsCollapsible"];
				return (value == null) ? _defaultIsCollapsible : (bool)value;
			}
			set { ViewState["IsCollapsible"] = value; }
		}

		// Like IgnoreCaption and DontShowLoadMask, this flag has a fixed false default and goes
		// only to the client config, not to metadata.
		[Category("Config Options"), DefaultValue(false)]
		public virtual bool IsViewPort {
			get {
				var value = ViewState["IsViewPort"];
				return value != null && (bool)value;
			}
			set { ViewState["IsViewPort"] = value; }
		}

		[DefaultValue(false)]
		public virtual bool DontShowLoadMask
		{
			get
			{
				var value = ViewState["DontShowLoadMask"];
				return value != null && (bool)value;
			}
			set { ViewState["DontShowLoadMask"] = value; }
		}

		[DefaultValue(false), AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual bool FitHeightByContent {
			get {
				var value = ViewState["FitHeightByContent"];
				return (value == null) ? _defaultFitHeightByContent : (bool)value;
			}
			set { ViewState["FitHeightByContent"] = value; }
		}

		[DefaultValue(ControlLayoutVerticalAlign.Top), AjaxEventUpdate(Script = "{0}.setAlign({1});")]
		public virtual ControlLayoutVerticalAlign VerticalAlign {
			get {
				var value = ViewState["VerticalAlign"];
				return (value == null) ? _defaultVerticalAlign : (ControlLayoutVerticalAlign)value;
			}
			set { ViewState["VerticalAlign"] = value; }
		}

		[DefaultValue(ControlLayoutHorizontalAlign.Left), AjaxEventUpdate(Script = "{0}.setAlign({1});")]
		public virtual ControlLayoutHorizontalAlign HorizontalAlign {
			get {
				var value = ViewState["HorizontalAlign"];
				return (value == null) ? _defaultHorizontalAlign : (ControlLayoutHorizontalAlign)value;
			}
			set { ViewState["HorizontalAlign"] = value; }
		}

		[Browsable(false), DefaultValue(""), NotifyParentProperty(true)]
		public virtual string Align
		{
			get
			{
				// Picks the alignment that matters across the flow: for a Horizontal direction it
				// returns the VerticalAlign member name, otherwise the HorizontalAlign member
				// name, and an empty string when that enum value is zero. For example, Direction
				// Vertical with a nonzero HorizontalAlign member yields that member's name, while
				// VerticalAlign is then ignored.
				return (Direction == Direction.Horizontal)
					? ((VerticalAlign != 0) ? VerticalAlign.ToString() : string.Empty)
					: ((HorizontalAlign != 0) ? HorizontalAlign.ToString() : string.Empty);
			}
			// The getter never reads this ViewState key; the value it returns is always derived
			// from Direction and the two alignment properties.
			set { ViewState["Align"] = value; }
		}

		[DefaultValue("0 0 0 0"), AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet), NotifyParentProperty(true)]
		public string DefaultMargins { 
			// A null stored value falls back to "0 0 0 0", so assigning null restores the default.
			get { return (string)ViewState["DefaultMargins"] ?? _defaultDefaultMargins; }
			set { ViewState["DefaultMargins"] = value; }
		}
		[DefaultValue("0 0 0 0"), AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet), NotifyParentProperty(true)]
		public string Padding { 
			// Same fallback rule as DefaultMargins: null in ViewState means _defaultPadding.
			get { return (string)ViewState["Padding"] ?? _defaultPadding; }
			set { ViewState["Padding"] = value; }
		}

		[DefaultValue(false)]
		public virtual bool AutoScroll {
			get {
				var value = ViewState["AutoScroll"];
				return (value == null) ? _defaultAutoScroll : (bool)value;
			}
			set { ViewState["AutoScroll"] = value; }
		}
		
		[DefaultValue(DragDropMode.None)]
		public virtual DragDropMode DragDropMode {
			// Has no default field; unset means DragDropMode.None, the same value
			// WriteInitialConfig compares against.
			get {
				var value = ViewState["DragDropMode"];
				return (value == null) ? DragDropMode.None : (DragDropMode)value;
			}
			set { ViewState["DragDropMode"] = value; }
		}

		[Browsable(false)]
		public ControlLayoutConfigProxy LayoutConfig {
			get {
				// Builds a fresh proxy on every read from Align, DefaultMargins and Padding; this
				// is how the alignment, margins and padding reach the client in
				// WriteInitialConfig.
				return new ControlLayoutConfigProxy(Align, DefaultMargins, Padding);
			}
		}
		#endregion

		#region Methods: Protected

		// Called once per metadata entry with the reader positioned on it; base handles its own
		// names first, then this switch sets the matching property. Names not listed here are left
		// to base and otherwise ignored.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CollapsedPropertyName:
					Collapsed = reader.GetBoolValue();
					break;
				case MaxCaptionWidthPropertyName:
					MaxCaptionWidth = reader.GetIntValue();
					break;
				case CaptionPositionPropertyName:
					CaptionPosition = reader.GetEnumValue<CaptionPosition>();
					break;
				case DisplayStylePropertyName:
					DisplayStyle = reader.GetEnumValue<ControlLayoutDisplayStyle>();
					break;
				case DirectionPropertyName:
					Direction = reader.GetEnumValue<Direction>();
					break;
				case HasHeaderPropertyName:
					HasHeader = reader.GetBoolValue();
					break;
				case IsCollapsiblePropertyName:
					IsCollapsible = reader.GetBoolValue();
					break;
				case FitHeightByContentPropertyName:
					FitHeightByContent = reader.GetBoolValue();
					break;
				case VerticalAlignPropertyName:
					VerticalAlign = reader.GetEnumValue<ControlLayoutVerticalAlign>();
					break;
				case HorizontalAlignPropertyName:
					HorizontalAlign = reader.GetEnumValue<ControlLayoutHorizontalAlign>();
					break;
				case DefaultMarginsPropertyName:
					DefaultMargins = reader.GetStringValue();
					break;
				case PaddingPropertyName:
					Padding = reader.GetStringValue();
					break;
				case AutoScrollPropertyName:
					AutoScroll = reader.GetBoolValue();
					break;
				case ClsPropertyName:
					Cls = reader.GetStringValue();
					break;
				case ControlImagePropertyName:
					// The image is a nested object: ReadInto steps inside so Image.ReadMetaData
					// reads its own entries, and ReadOut returns to this level so the next entry
					// reads correctly.
					reader.ReadInto();
					Image.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}
		#endregion
		#region Methods: Protected
		// Image strings are loaded under a group formed from resourceGroupName and this control's
		// Name joined by "."; for example, group "Page1" and Name "layout1" give "Page1.layout1".
		protected override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName, bool resetCachedValue) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			Image.InitializeLocalizableValues(storage, resourceManagerName, 
				StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, Name }, "."), resetCachedValue);
		}
		#endregion
		#region Methods: Public

		// Writes the client configuration after the base entries, using lowercase client keys;
		// enums go through WriteValueToLower. Vertical and horizontal alignment, margins and
		// padding are not written as separate keys: they travel only inside layoutConfig.
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// The image uses the same ControlImageJsonConverter as SetImage, so the initial config
			// and later updates share one format.
			writer.WriteValue("imageConfig", new ControlImageJsonConverter(), Image, null);
			writer.WriteValue("maxCaptionWidth", MaxCaptionWidth, _defaultMaxCaptionWidth);
			writer.WriteValueToLower("captionPosition", CaptionPosition, _defaultCaptionPosition);
			writer.WriteValueToLower("displayStyle", DisplayStyle, _defaultDisplayStyle);
			writer.WriteValue("ignoreCaption", IgnoreCaption, false);
			writer.WriteValueToLower("direction", Direction, _defaultDirection);
			writer.WriteValue("hasHeader", HasHeader, _defaultHasHeader);
			writer.WriteValue("isCollapsible", IsCollapsible, _defaultIsCollapsible);
			writer.WriteValue("isViewPort", IsViewPort, false);
			writer.WriteValue("dontShowLoadMask", DontShowLoadMask, false);
			writer.WriteValue("fitHeightByContent", FitHeightByContent, _defaultFitHeightByContent);

			writer.WriteValue("autoScroll", AutoScroll, _defaultAutoScroll);

			writer.WriteValueToLower("dragDropMode", DragDropMode, DragDropMode.None);			
			// ConfigOwner is passed only for layoutConfig, the last entry written.
			writer.WriteValue("layoutConfig", new ControlLayoutConfigProxyJsonConverter(), LayoutConfig, null, ConfigOwner);
		}

		// Returns null and adds nothing.
		public override IPageSchemaControlInstance AddChildControl(PageControl control, Page page) {
			return null;
		}

		#endregion
		#region Methods: Public

		// Adds the image's localizable values after the base control's into the same collection.
		public override void GetLocalizableValues(ICollection<LocalizableValue> values) {
			base.GetLocalizableValues(values);
			Image.GetLocalizableValues(values);
		}

		// Loads the image's localizable values after the base control has loaded its own.
		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			Image.LoadLocalizableValues();
		}

		// Writes each setting under the same AU key ApplyMetaDataValue reads, paired with its
		// default field. IgnoreCaption, IsViewPort, DontShowLoadMask and DragDropMode are not
		// written here and so are not restored from metadata.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(CollapsedPropertyName, Collapsed, _defaultCollapsed);
			writer.WriteValue(MaxCaptionWidthPropertyName, MaxCaptionWidth, _defaultMaxCaptionWidth);
			writer.WriteValue(CaptionPositionPropertyName, CaptionPosition, _defaultCaptionPosition);
			writer.WriteValue(DisplayStylePropertyName, DisplayStyle, _defaultDisplayStyle);
			writer.WriteValue(DirectionPropertyName, Direction, _defaultDirection);
			writer.WriteValue(HasHeaderPropertyName, HasHeader, _defaultHasHeader);
			writer.WriteValue(IsCollapsiblePropertyName, IsCollapsible, _defaultIsCollapsible);
			writer.WriteValue(FitHeightByContentPropertyName, FitHeightByContent, _defaultFitHeightByContent);
			writer.WriteValue(VerticalAlignPropertyName, VerticalAlign, _defaultVerticalAlign);
			writer.WriteValue(HorizontalAlignPropertyName, HorizontalAlign, _defaultHorizontalAlign);
			writer.WriteValue(DefaultMarginsPropertyName, DefaultMargins, _defaultDefaultMargins);
			writer.WriteValue(PaddingPropertyName, Padding, _defaultPadding);
			writer.WriteValue(AutoScrollPropertyName, AutoScroll, _defaultAutoScroll);
			writer.WriteValue(ClsPropertyName, Cls, _defaultCls);
			// Unlike the scalar values, the image is written every time, wrapped in a nested
			// object that ApplyMetaDataValue enters with ReadInto and leaves with ReadOut.
			writer.WriteStartObject(ControlImagePropertyName);
			Image.WriteMetaData(writer);
			writer.WriteFinishObject();
		}
		#endregion

		#region Methods: Public
		// Queues a call to the client object's beginContentUpdate, addressed by ClientID; the
		// script runs on the client, not during this call.
		public virtual void BeginContentUpdate() {
			string script = "{0}.beginContentUpdate();";
			ScriptManager.AddScript(string.Format(script, ClientID));
		}

		// Queues the client-side endContentUpdate for this control's ClientID.
		public virtual void EndContentUpdate() {
			string script = "{0}.endContentUpdate();";
			ScriptManager.AddScript(script, ClientID);
		}

		// Queues the client-side onContentChanged for this control's ClientID.
		public virtual void OnContentChanged() {
			string script = "{0}.onContentChanged();";
			ScriptManager.AddScript(script, ClientID);
		}

		// Serializes the given image to JSON and queues a client setImage call with it. The
		// server-side Image property is not assigned by this method.
		public void SetImage(ControlImage controlImage) {
			ScriptManager.AddScript(string.Format("{0}.setImage({1});", ClientID, Norlelia.Common.Json.Json.Serialize(controlImage, new ControlImageJsonConverter())));
		}
		#endregion
	}
}
