/*
 * Defines a server-side rich-text edit control. It keeps its toolbar options in view state,
 * exchanges them with stored metadata under short keys, and sends them to a client-side editor as
 * initial configuration. Each option property reads view state and falls back to a protected
 * default field; the metadata and config writers pair values with those same fields, and the copy
 * constructor uses them to decide what to carry over. On postback, LoadPostData picks the
 * formatted or source text by the posted edit mode, blanks the placeholder text, and for Firefox
 * before version 4 rewrites rgb() colours to hex before storing Text. Public methods such as
 * InsertText and SetEditorMode queue client script addressed by ClientID.
 */
namespace Norlelia.UI.WebControls.Controls
{
    #region Using Directives

    #region System

    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;

    #endregion


    #region Norlelia

    using Norlelia.Common;
    using Norlelia.Common.Json;
    using Norlelia.Core;
    using Norlelia.UI.WebControls;
    using Norlelia.UI.WebControls.Utilities;
    using Norlelia.UI.WebControls.Utilities.Json;
    using Json = Norlelia.UI.WebControls.Utilities.Json;
    #endregion

    #endregion

    /// <summary>
    /// Represents the multi-line rich-text input control that
    /// displays as a text area on a page.
    /// </summary>
    [DesignModeClass(DefProperty="Name", UsageType = DesignModeUsageType.Server)]
    [DesignModeProperty(Name="Width",UsageType=DesignModeUsageType.None,DefValue="300")]
    [DesignModeProperty(Name="Height",UsageType=DesignModeUsageType.None,DefValue="100")]
    [DesignModeProperty(Name="AjaxEvents",UsageType=DesignModeUsageType.Visible, MetaPropertyName="GD1")]
    [DesignModeProperty(Name="Edges",Group="Appearance",Position=1,
        ClientScriptFormat="{0}.setEdges({1});",FormatType=DesignModePropertyScriptFormatType.String,Editor="xtype=frameedit", MetaPropertyName="GD11")]
    [DesignModeProperty(Name = "ToolbarVisible", UsageType = DesignModeUsageType.Server,Position = 2,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,
     MetaPropertyName = "GD10", DefValue = true)]
    [DesignModeProperty(Name = "FormatSelectionVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD12",DefValue = false,
     Position = 3)]
    [DesignModeProperty(Name = "FontNameSelectionVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD4",DefValue = true,
     Position = 4)]
    [DesignModeProperty(Name = "FontSizeSelectionVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD5",DefValue = true,
     Position = 5)]
    [DesignModeProperty(Name = "FontStyleButtonsVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD6",DefValue = true,
     Position = 6)]
    [DesignModeProperty(Name = "ColorButtonsVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD3",DefValue = true,
     Position = 7)]
    [DesignModeProperty(Name = "ListButtonsVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD8",DefValue = true,
     Position = 8)]
    [DesignModeProperty(Name = "AlignmentButtonsVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD2",DefValue = true,
     Position = 9)]
    [DesignModeProperty(Name = "ImageButtonVisible", UsageType = DesignModeUsageType.Server,Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD13",DefValue = true,
     Position = 10)]
    [DesignModeProperty(Name = "LinkButtonVisible", UsageType = DesignModeUsageType.Server, Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean, MetaPropertyName = "GD7", DefValue = true,
     Position = 11)]
    [DesignModeProperty(Name = "Caption", Position = 2, 
        UsageType = DesignModeUsageType.Visible, ForeignPackageEditMode = ForeignPackageEditMode.Show)]
    [DesignModeProperty(Name = "SpellTextButtonVisible", UsageType = DesignModeUsageType.Visible, Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean, MetaPropertyName = "GD14", DefValue = false,
     Position = 12)]
    [DesignModeProperty(Name = "SourceEditButtonVisible", UsageType = DesignModeUsageType.Server, Group = "Appearance",
     FormatType = DesignModePropertyScriptFormatType.Boolean,MetaPropertyName = "GD9",DefValue = false,
     Position = 13)]
    [DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Visible)]
    [DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.None)]
    [DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.None)]
    [DesignModeProperty(Name = "Required", UsageType = DesignModeUsageType.Visible)]
    [PageDesigner(typeof (PageSchemaBlankControlDesigner))]
    [DefaultProperty("Text")]
    [InstanceOf(ClassName = "Norlelia.HtmlEdit")]
    [PersistChildren(false)]
    [ParseChildren(true)]
    [DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Server)]
    public class HtmlEdit : BaseEdit
    {
        #region Constants: Private

        // Metadata keys shared by ApplyMetaDataValue, WriteMetaData and the MetaPropertyName
        // values in the class attributes; renaming one here without the others means values stored
        // under the old key are no longer read back into the matching property.
        private const string AjaxEventsPropertyName = "GD1";
        private const string AlignmentButtonsVisiblePropertyName = "GD2";
        private const string ColorButtonsVisiblePropertyName = "GD3";
        private const string FontNameSelectionVisiblePropertyName = "GD4";
        private const string FontSizeSelectionVisiblePropertyName = "GD5";
        private const string FontStyleButtonsVisiblePropertyName = "GD6";
        private const string LinkButtonVisiblePropertyName = "GD7";
        private const string ListButtonsVisiblePropertyName = "GD8";
        private const string SourceEditButtonVisiblePropertyName = "GD9";
        private const string ToolbarVisiblePropertyName = "GD10";
        private const string EdgesPropertyName = "GD11";
        private const string FormatSelectionVisiblePropertyName = "GD12";
        private const string ImageButtonVisiblePropertyName = "GD13";
        private const string SpellTextButtonVisiblePropertyName = "GD14";

        #endregion

        #region Fields: Protected

        // Edit mode returned by Mode when view state holds none, and the default passed with mode
        // to the client config writer; being protected, a derived control can assign a different
        // starting mode.
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected HtmlEditMode _defaultMode = HtmlEditMode.FormatedTextEditMode;

        // This and the following _default fields are the fallbacks of the matching view-state
        // properties, and they are also the comparison values the copy constructor uses and the
        // defaults handed to WriteMetaData and WriteInitialConfig, so changing one changes all of
        // those at once.
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultFormatSelectionVisible = false;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultSourceEditButtonVisible = false;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultSpellTextButtonVisible = false;
        // Empty string is the fallback for Edges, and the copy constructor copies Edges only when
        // it differs from this value.
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected string _defaultEdges = string.Empty;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultAlignmentButtonsVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultToolbarVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultColorButtonsVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultFontNameSelectionVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultFontSizeSelectionVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultFontStyleButtonsVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultLinkButtonVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultListButtonsVisible = true;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultImageButtonVisible = true;
        // Fallback for EscapeValue; this option is written to the client config but has no
        // metadata key, so it is not read from or written to metadata.
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected bool _defaultEscapeValue = true;
        // Fallback for DefLinkValue when view state holds no entry.
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected string _defaultLinkValue = "http://";
        // These two fields hold the same literals that CkEditorResourceManagerName and
        // CkEditorResourceItemName return, and WriteInitialConfig passes them alongside those
        // properties.
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected string _defaultCkEditorResourceManagerName = "Norlelia.UI.WebControls";
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
            Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
        [CLSCompliantAttribute(false)]
        protected string _defaultCkEditorResourceItemName = "ckeditor.js";

        #endregion

        #region Fields: Private

        // Backing field for AjaxEvents; stays null until the getter creates it or the copy
        // constructor assigns a copy.
        private HtmlEditAjaxEvents _ajaxEvents;

        #endregion

        #region Properties: Private
        
        // Matches a CSS colour in the form rgb(r, g, b) with optional whitespace around each part,
        // capturing the three components as groups 1 to 3 for RGBReplacer; each component may have
        // one to three digits.
        private string RGBPattern
        {
            get {
                return @"rgb\s*\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)";
            }
        }
        
        #endregion

        #region Constructors: Public

        // Registers the control's string list and sets the default size to 300 by 100, matching
        // the Width and Height defaults in the class attributes.
        public HtmlEdit()
        {
            StringLists.Add("Norlelia.UI.WebControls.HtmlEdit");
            _defaultWidth = new Unit(300);
            _defaultHeight = new Unit(100);
            
        }

        // Copy constructor used by Clone; after base(source) it sets the same default size, then
        // assigns each option only when the source value differs from its default field, so
        // options left at default stay unset in this instance's view state.
        public HtmlEdit(HtmlEdit source) : base(source)
        {
            _defaultWidth = new Unit(300);
            _defaultHeight = new Unit(100);
            
            // Width is compared against _defaultWidth, which was assigned just above, so a source
            // at the default width of 300 leaves Width untouched here.
            if (source.Width != _defaultWidth) {
                Width = source.Width;
            }
            if (source.Edges != _defaultEdges) {
                Edges = source.Edges;
            }
            if (source.FontStyleButtonsVisible != _defaultFontStyleButtonsVisible) {
                FontStyleButtonsVisible = source.FontStyleButtonsVisible;
            }
            if (source.AlignmentButtonsVisible != _defaultAlignmentButtonsVisible) {
                AlignmentButtonsVisible = source.AlignmentButtonsVisible;
            }
            if (source.FormatSelectionVisible != _defaultFormatSelectionVisible) {
                FormatSelectionVisible = source.FormatSelectionVisible;
            }
            if (source.FontNameSelectionVisible != _defaultFontNameSelectionVisible) {
                FontNameSelectionVisible = source.FontNameSelectionVisible;
            }
            if (source.ColorButtonsVisible != _defaultColorButtonsVisible) {
                ColorButtonsVisible = source.ColorButtonsVisible;
            }
            if (source.FontSizeSelectionVisible != _defaultFontSizeSelectionVisible) {
                FontSizeSelectionVisible = source.FontSizeSelectionVisible;
            }
            if (source.SourceEditButtonVisible != _defaultSourceEditButtonVisible) {
                SourceEditButtonVisible = source.SourceEditButtonVisible;
            }
            if (source.LinkButtonVisible != _defaultLinkButtonVisible) {
                LinkButtonVisible = source.LinkButtonVisible;
            }
            if (source.ListButtonsVisible != _defaultListButtonsVisible) {
                ListButtonsVisible = source.ListButtonsVisible;
            }
            if (source.ImageButtonVisible != _defaultImageButtonVisible) {
                ImageButtonVisible = source.ImageButtonVisible;
            }
            if (source.SpellTextButtonVisible != _defaultSpellTextButtonVisible) {
                SpellTextButtonVisible = source.SpellTextButtonVisible;
            }
            if (source.ToolbarVisible != _defaultToolbarVisible) {
                ToolbarVisible = source.ToolbarVisible;
            }
            // The ajax events are copied into a new collection built from the source rather than
            // shared, and the private setter rebinds that copy to this control.
            if (source._ajaxEvents != null) {
                AjaxEvents = new HtmlEditAjaxEvents(source._ajaxEvents);
            }
        }

        #endregion

        #region Properties: Public

        
        // Type name this control reports as its XTypeName.
        public override string XTypeName{
            get { 
                return "htmledit";
            }
        }

        // Only forwards to the base Text.
        public override string Text 
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        // Lazily created collection of client events; it is persisted as an inner property and
        // read and written under the GD1 metadata key.
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [ViewStateMember]
        public HtmlEditAjaxEvents AjaxEvents
        {
            get {
                // Created on first read so callers never see null; InitOwners binds the collection
                // to this control.
                if (_ajaxEvents == null) {
                    _ajaxEvents = new HtmlEditAjaxEvents(this);
                    _ajaxEvents.InitOwners(this);
                    // If view state tracking has already started, the new collection is told to
                    // track too, so changes made to it after creation are kept in view state.
                    if (IsTrackingViewState) {
                        ((IStateManager)_ajaxEvents).TrackViewState();
                    }
                }
                return _ajaxEvents;
            }

            // Used only by the copy constructor; sets ParentControl and owners to this control so
            // a collection built from another control's events reports this one as its parent.
            private set {
                _ajaxEvents = value;
                _ajaxEvents.ParentControl = this;
                _ajaxEvents.InitOwners(this);
                if (IsTrackingViewState) {
                    ((IStateManager)_ajaxEvents).TrackViewState();
                }
            }
        }

        // Empty string when nothing was set, because a missing view-state entry casts to null and
        // the null-coalescing operator replaces it.
        [DefaultValue("")]
        public virtual string CreateLinkText {
            get {
                return (string)ViewState["CreateLinkText"] ?? string.Empty;
            }
            set {
                ViewState["CreateLinkText"] = value;
            }
        }

        // Returns the stored value, or _defaultLinkValue when view state has no entry.
        [DefaultValue("http://")]
        public virtual string DefLinkValue 
        {
            get 
            {
                return (string)ViewState["DefLinkValue"] ?? _defaultLinkValue;
            }
            set 
            {
                ViewState["DefLinkValue"] = value;
            }
        }

        // Each option property below follows one pattern: a view-state entry named after the
        // property, and when that entry is missing the protected default field is returned;
        // setting a property always writes an entry, even when the value equals the default.
        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool AlignmentButtonsVisible {
            get {
                var result = ViewState["AlignmentButtonsVisible"];
                return result != null ? (bool)result : _defaultAlignmentButtonsVisible;
            }
            set {
                ViewState["AlignmentButtonsVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool ColorButtonsVisible 
        {
            get 
            {
                var result = ViewState["ColorButtonsVisible"];
                return result != null ? (bool)result : _defaultColorButtonsVisible;
            }
            set 
            {
                ViewState["ColorButtonsVisible"] = value;
            }
        }

        // ToolbarVisible falls back to _defaultToolbarVisible, which starts as true.
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        [DefaultValue(true)]
        public virtual bool ToolbarVisible 
        {
            get 
            {
                var result = ViewState["ToolbarVisible"];
                return result != null ? (bool)result : _defaultToolbarVisible;
            }
            set 
            {
                ViewState["ToolbarVisible"] = value;
            }
        }

        // FormatSelectionVisible falls back to _defaultFormatSelectionVisible, which starts as
        // false.
        [DefaultValue(false)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool FormatSelectionVisible 
        {
            get 
            {
                var result = ViewState["FormatSelectionVisible"];
                return result != null ? (bool)result : _defaultFormatSelectionVisible;
            }
            set 
            {
                ViewState["FormatSelectionVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool FontNameSelectionVisible 
        {
            get 
            {
                var result = ViewState["FontNameSelectionVisible"];
                return result != null ? (bool)result : _defaultFontNameSelectionVisible;
            }
            set 
            {
                ViewState["FontNameSelectionVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool FontSizeSelectionVisible 
        {
            get 
            {
                var result = ViewState["FontSizeSelectionVisible"];
                return result != null ? (bool)result : _defaultFontSizeSelectionVisible;
            }
            set 
            {
                ViewState["FontSizeSelectionVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool FontStyleButtonsVisible 
        {
            get 
            {
                var result = ViewState["FontStyleButtonsVisible"];
                return result != null ? (bool)result : _defaultFontStyleButtonsVisible;
            }
            set 
            {
                ViewState["FontStyleButtonsVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool ListButtonsVisible 
        {
            get 
            {
                var result = ViewState["ListButtonsVisible"];
                return result != null ? (bool)result : _defaultListButtonsVisible;
            }
            set 
            {
                ViewState["ListButtonsVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool LinkButtonVisible 
        {
            get 
            {
                var result = ViewState["LinkButtonVisible"];
                return result != null ? (bool)result : _defaultLinkButtonVisible;
            }
            set 
            {
                ViewState["LinkButtonVisible"] = value;
            }
        }

        [DefaultValue(true)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool ImageButtonVisible 
        {
            get
            {
                var result = ViewState["ImageButtonVisible"];
                return result != null ? (bool)result : _defaultImageButtonVisible;
            }
            set 
            {
                ViewState["ImageButtonVisible"] = value;
            }
        }

        // SpellTextButtonVisible falls back to _defaultSpellTextButtonVisible, which starts as
        // false.
        [DefaultValue(false)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool SpellTextButtonVisible 
        {
            get 
            {
                var result = ViewState["SpellTextButtonVisible"];
                return result != null ? (bool)result : _defaultSpellTextButtonVisible;
            }
            set 
            {
                ViewState["SpellTextButtonVisible"] = value;
            }
        }

        // SourceEditButtonVisible falls back to _defaultSourceEditButtonVisible, which starts as
        // false.
        [DefaultValue(false)]
        [AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
        public virtual bool SourceEditButtonVisible 
        {
            get 
            {
                var result = ViewState["SourceEditButtonVisible"];
                return result != null ? (bool)result : _defaultSourceEditButtonVisible;
            }
            set 
            {
                ViewState["SourceEditButtonVisible"] = value;
            }
        }

        // Sent to the client config as escapeValue; it has no metadata key, so ApplyMetaDataValue
        // and WriteMetaData do not touch it.
        [DefaultValue(true)]
        public virtual bool EscapeValue 
        {
            get 
            {
                var result = ViewState["EscapeValue"];
                return result != null ? (bool)result : _defaultEscapeValue;
            }
            set 
            {
                ViewState["EscapeValue"] = value;
            }
        }

        // Free-form string stored as-is; it is read from and written to metadata under GD11 and
        // sent to the client as edges.
        [DefaultValue("")]
        public virtual string Edges 
        {
            get 
            {
                var result = ViewState["Edges"];
                return result != null ? (string)result : _defaultEdges;
            }
            set 
            {
                ViewState["Edges"] = value;
            }
        }

        // Current edit mode, set on postback by LoadPostData from the posted mode name; the
        // AjaxEventUpdate attribute names SetEditorMode, which builds the client script for a mode
        // change.
        [DefaultValue(HtmlEditMode.FormatedTextEditMode)]
        [AjaxEventUpdate(MethodName = "SetEditorMode")]
        public HtmlEditMode Mode 
        {
            get 
            {
                var result = ViewState["Mode"];
                return result != null ? (HtmlEditMode)result : _defaultMode;
            }
            set 
            {
                ViewState["Mode"] = value;
            }
        }

        // Fixed value, identical to _defaultCkEditorResourceManagerName.
        public string CkEditorResourceManagerName {
            get {
                return "Norlelia.UI.WebControls";
            }
        }

        // Fixed value, identical to _defaultCkEditorResourceItemName.
        public string CkEditorResourceItemName {
            get {
                return "ckeditor.js";
            }
        }

        #endregion

        #region Methods: Private

        // Finds the enum member whose name equals editMode with case ignored by lowering both
        // sides, so "FORMATEDTEXTEDITMODE" and "formatedtexteditmode" both resolve to
        // FormatedTextEditMode; an unmatched name throws UnsupportedTypeException, and a null
        // editMode throws at the ToLower call.
        private HtmlEditMode GetEditMode(string editMode) {
            foreach (HtmlEditMode value in Enum.GetValues(typeof(HtmlEditMode))) {
                var editModeName = value.ToString().ToLower();
                if (editModeName.Equals(editMode.ToLower())) {
                    return value;
                }
            }
            throw new UnsupportedTypeException(editMode);
        }

        // Browser name from the request's browser capabilities; LoadPostData compares it with
        // "Firefox" to decide on colour conversion.
        private string GetBrowserName() {
            return Context.Request.Browser.Browser;
        }

        // Parses the reported browser version with the invariant culture, so "3.6" reads as 3.6 on
        // any server locale; a version string that is not a number makes float.Parse throw.
        private float GetBrowserVersion() {
            return float.Parse(Context.Request.Browser.Version, CultureInfo.InvariantCulture);
        }

        // Turns one rgb() match into a hex colour by formatting each component as two lowercase
        // hex digits, e.g. rgb(255, 0, 128) becomes #ff0080; because the pattern allows three
        // digits, a component of 300 formats as 12c and yields a longer string.
        private string RGBReplacer(Match match) {
            int red = int.Parse(match.Groups[1].Value);
            int green = int.Parse(match.Groups[2].Value);
            int blue = int.Parse(match.Groups[3].Value);
            string redHex = red.ToString("x2");
            string greenHex = green.ToString("x2");
            string blueHex = blue.ToString("x2");
            return string.Concat("#", redHex, greenHex, blueHex);
        }

        #endregion

        #region Methods: Protected

        // After the base setup, when AutoPostBack is on it binds the client upload event to the
        // postback function, so an upload posts the page back; a non-empty Text is pushed to the
        // client with SetValue, while empty Text sends nothing.
        protected override void OnBeforeClientInit(Observable sender) {
            base.OnBeforeClientInit(sender);
            if (AutoPostBack) {
                On("upload", new JFunction(PostBackFunction));
            }
            if (!string.IsNullOrEmpty(Text)) {
                SetValue(Text);
            }
        }

        // Base values are applied first and the keys below are handled afterwards; any key not
        // listed falls through the switch and is left to the base implementation.
        protected override void ApplyMetaDataValue(DataReader reader)
        {
            base.ApplyMetaDataValue(reader);
            switch (reader.CurrentName) {
                case EdgesPropertyName:
                    Edges = reader.GetStringValue();
                    break;
                
                // The ajax events are a nested object: ReadInto steps into it, the collection
                // reads its own entries, and ReadOut returns the reader to this level so the
                // following keys are read in the right place.
                case AjaxEventsPropertyName:
                    reader.ReadInto();
                    AjaxEvents.ReadMetaData(reader);
                    reader.ReadOut();
                    break;

                case AlignmentButtonsVisiblePropertyName:
                    AlignmentButtonsVisible = reader.GetBoolValue();
                    break;
                case ColorButtonsVisiblePropertyName:
                    ColorButtonsVisible = reader.GetBoolValue();
                    break;
                case FormatSelectionVisiblePropertyName:
                    FormatSelectionVisible = reader.GetBoolValue();
                    break;
                case FontNameSelectionVisiblePropertyName:
                    FontNameSelectionVisible = reader.GetBoolValue();
                    break;
                case FontSizeSelectionVisiblePropertyName:
                    FontSizeSelectionVisible = reader.GetBoolValue();
                    break;
                case FontStyleButtonsVisiblePropertyName:
                    FontStyleButtonsVisible = reader.GetBoolValue();
                    break;
                case LinkButtonVisiblePropertyName:
                    LinkButtonVisible = reader.GetBoolValue();
                    break;
                case ImageButtonVisiblePropertyName:
                    ImageButtonVisible = reader.GetBoolValue();
                    break;
                case SpellTextButtonVisiblePropertyName:
                    SpellTextButtonVisible = reader.GetBoolValue();
                    break;
                case ListButtonsVisiblePropertyName:
                    ListButtonsVisible = reader.GetBoolValue();
                    break;
                case SourceEditButtonVisiblePropertyName:
                    SourceEditButtonVisible = reader.GetBoolValue();
                    break;
                case ToolbarVisiblePropertyName:
                    ToolbarVisible = reader.GetBoolValue();
                    break;
            }
        }
            
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            bool isAjaxRequest = Ext.IsAjaxRequest;
        }

        protected override void CompleteApplyingMetaDataValues()
        {
            base.CompleteApplyingMetaDataValues();
        }


        // The base result is ignored; the formatted value comes from the field named by
        // UniqueName, and the edit mode and source text from fields named after ClientID with
        // suffixes _editMode and _sourceText.
        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
            base.LoadPostData(postDataKey, postCollection);
            string value = ControlUtilities.HtmlDecode(postCollection[UniqueName]);
            string editModeKey = postCollection[ClientID + "_editMode"];
            string sourceTextKey = ControlUtilities.HtmlDecode(postCollection[ClientID + "_sourceText"]);
            string destValue = string.Empty;
            // Without a posted edit mode nothing is applied and false is returned, so no change is
            // reported for this postback.
            if (editModeKey == null) {
                return false;
            }
            // Mode and Text are assigned between Suspend and Resume, and the finally block makes
            // Resume run even when GetEditMode throws on an unknown mode name.
            try {
                ViewState.Suspend();
                Mode = GetEditMode(editModeKey);
                // In formatted-text mode the decoded main value is used; in every other mode the
                // decoded source text is used instead.
                destValue = (Mode != HtmlEditMode.FormatedTextEditMode) ? sourceTextKey : value;                
                // If the posted text equals EmptyText it is stored as an empty string, e.g. an
                // unchanged placeholder posts back as blank Text rather than as the placeholder
                // wording.
                string setValue = string.Equals(destValue, (string)EmptyText) ? string.Empty : destValue;
                // Only for Firefox with a version below 4, rgb() colours in the markup are
                // rewritten to hex with RGBReplacer before storing; other browsers keep the text
                // unchanged.
                if (GetBrowserName() == "Firefox" && GetBrowserVersion() < 4) {
                    var evaluator = new MatchEvaluator(RGBReplacer);
                    Regex regex = new Regex(RGBPattern);
                    setValue = regex.Replace(setValue, evaluator);
                }
                Text = setValue;
            } finally {
                ViewState.Resume();
            }
            // Returns true whenever an edit mode was posted, whether or not the text actually
            // changed.
            return true;
        }

        #endregion

        #region Methods: Public

        public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
            base.WriteInitialConfig(writer, owner);
            writer.WriteValue("ckEditorResourceManagerName", CkEditorResourceManagerName, _defaultCkEditorResourceManagerName);
            writer.WriteValue("ckEditorResourceItemName", CkEditorResourceItemName, _defaultCkEditorResourceItemName);
            writer.WriteValue("text", Text, null);
            writer.WriteValue("createLinkText", CreateLinkText, string.Empty);
            writer.WriteValue("defLinkValue", DefLinkValue, "http://");
            writer.WriteValue("alignmentButtonsVisible", AlignmentButtonsVisible,
                _defaultAlignmentButtonsVisible);
            writer.WriteValue("colorButtonsVisible", ColorButtonsVisible,
                _defaultColorButtonsVisible);
            writer.WriteValue("toolbarVisible", ToolbarVisible,
                _defaultToolbarVisible);
            writer.WriteValue("formatSelectionVisible", FormatSelectionVisible,
                _defaultFormatSelectionVisible);
            writer.WriteValue("fontNameSelectionVisible", FontNameSelectionVisible,
                _defaultFontNameSelectionVisible);
            writer.WriteValue("fontSizeSelectionVisible", FontSizeSelectionVisible,
                _defaultFontSizeSelectionVisible);
            writer.WriteValue("fontStyleButtonsVisible", FontStyleButtonsVisible,
                _defaultFontStyleButtonsVisible);
            writer.WriteValue("listButtonsVisible", ListButtonsVisible,
                _defaultListButtonsVisible);
            writer.WriteValue("linkButtonVisible", LinkButtonVisible,
                _defaultLinkButtonVisible);
            writer.WriteValue("imageButtonVisible", ImageButtonVisible,
                _defaultImageButtonVisible);
            writer.WriteValue("spellTextButtonVisible", SpellTextButtonVisible,
                _defaultSpellTextButtonVisible);
            writer.WriteValue("sourceEditButtonVisible", SourceEditButtonVisible,
                _defaultSourceEditButtonVisible);
            writer.WriteValue("escapeValue", EscapeValue,
                _defaultEscapeValue);
            writer.WriteValue("edges", Edges,
                _defaultEdges);
            // Mode is cast to Enum so the enum overload of WriteValue is used with _defaultMode.
            writer.WriteValue("mode", (Enum)Mode,
                _defaultMode);
        }

        // Clones through the copy constructor, so only values that differ from the defaults and a
        // copy of the ajax events are carried over.
        public override object Clone()
        {
            return new HtmlEdit(this);
        }

        // Writes the same keys that ApplyMetaDataValue reads, each paired with its default field;
        // EscapeValue, CreateLinkText, DefLinkValue and Mode have no key and are not written.
        public override void WriteMetaData(DataWriter writer) {
            base.WriteMetaData(writer);
            writer.WriteValue(EdgesPropertyName, Edges, _defaultEdges);
            writer.WriteValue(AlignmentButtonsVisiblePropertyName, 
                AlignmentButtonsVisible, _defaultAlignmentButtonsVisible);
            writer.WriteValue(ColorButtonsVisiblePropertyName,
                ColorButtonsVisible, _defaultColorButtonsVisible);
            writer.WriteValue(FormatSelectionVisiblePropertyName,
                FormatSelectionVisible, _defaultFormatSelectionVisible);            
            writer.WriteValue(FontNameSelectionVisiblePropertyName,
                FontNameSelectionVisible, _defaultFontNameSelectionVisible);
            writer.WriteValue(FontSizeSelectionVisiblePropertyName,
                FontSizeSelectionVisible, _defaultFontSizeSelectionVisible);
            writer.WriteValue(FontStyleButtonsVisiblePropertyName,
                FontStyleButtonsVisible, _defaultFontStyleButtonsVisible);
            writer.WriteValue(SpellTextButtonVisiblePropertyName,
                SpellTextButtonVisible, _defaultSpellTextButtonVisible);
            writer.WriteValue(LinkButtonVisiblePropertyName,
                LinkButtonVisible, _defaultLinkButtonVisible);
            writer.WriteValue(ImageButtonVisiblePropertyName,
                ImageButtonVisible, _defaultImageButtonVisible);
            writer.WriteValue(ListButtonsVisiblePropertyName,
                ListButtonsVisible, _defaultListButtonsVisible);            
            writer.WriteValue(SourceEditButtonVisiblePropertyName,
                SourceEditButtonVisible, _defaultSourceEditButtonVisible);                        
            writer.WriteValue(ToolbarVisiblePropertyName, 
                ToolbarVisible, _defaultToolbarVisible);
            // Reading AjaxEvents through its getter creates an empty collection on first access,
            // so the nested GD1 object is written even when no events were configured, and
            // ApplyMetaDataValue reads it back with ReadInto and ReadOut.
            if (AjaxEvents != null) {
                writer.WriteStartObject(AjaxEventsPropertyName);
                AjaxEvents.WriteMetaData(writer);
                writer.WriteFinishObject();
            }
        }

        // Queues client script that calls insertText on the client control named by ClientID; the
        // value is JSON-serialized so it is passed as a script literal rather than inserted as raw
        // code.
        public virtual void InsertText(string value) {
            const string script = @"{0}.insertText({1});";
            AddScript(script, ClientID, Norlelia.Common.Json.Json.Serialize(value));
        }

        // Same as InsertText but also passes the position, serialized as a second argument, e.g.
        // edit1.insertText(<text>, <position>) for a control whose ClientID is edit1.
        public virtual void InsertTextAtPostion(string value, int position) {
            const string script = @"{0}.insertText({1}, {2});";
            AddScript(script, ClientID, 
                Norlelia.Common.Json.Json.Serialize(value), Norlelia.Common.Json.Json.Serialize(position));
        }

        // Calls the client method insertTextAsSource with the serialized value.
        public virtual void InsertTextAsSource(string value) {
            const string script = @"{0}.insertTextAsSource({1});";
            AddScript(script, ClientID, Norlelia.Common.Json.Json.Serialize(value));
        }

        // Accepts either a mode name, matched case-insensitively through GetEditMode, or an
        // HtmlEditMode value; any other type throws UnsupportedTypeException, and a null mode
        // throws at GetType. It queues a toggle and a toolbar refresh on the client but does not
        // change the server-side Mode property.
        public void SetEditorMode(object mode) {
            const string script = "{0}.toggleEditorMode({1}); {0}.actualizeEditorToolbarButtons()";
            HtmlEditMode editMode;
            Type modeType = mode.GetType();
            if (modeType == typeof(string)) {
                editMode = GetEditMode(mode as string);
            } else if (modeType == typeof(HtmlEditMode)) {
                editMode = (HtmlEditMode)mode;
            } else {
                throw new UnsupportedTypeException(modeType);
            }

            // The enum name, such as "FormatedTextEditMode", is serialized as a JSON string for
            // toggleEditorMode, and the same ClientID fills both placeholders in the script.
            AddScript(script, ClientID, Norlelia.Common.Json.Json.Serialize(editMode.ToString()));
        }
        #endregion
    }

}
