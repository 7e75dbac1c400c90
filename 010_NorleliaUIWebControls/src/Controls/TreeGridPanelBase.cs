/*
 * Base class for a tree grid panel. Its display and behaviour settings live in ViewState and fall
 * back to protected default fields. WriteInitialConfig sends them to the client config,
 * WriteMetaData stores them under short AX keys, and ApplyMetaDataValue reads them back. Selected
 * nodes return from the client through a hidden input that Render emits; LoadPostData keeps the
 * decoded JSON and SelectedNodes parses it on first access. Menu is created on demand, and its
 * add, insert and remove handlers keep Controls and LazyItems in step. Defining CODE_ANALYSIS
 * keeps the SuppressMessage attributes on the fields below in effect, because that attribute is
 * conditional on this symbol.
 */
#define CODE_ANALYSIS

namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: TreeGridPanelBase

	// The design-mode DefValue entries match the getters' fallbacks and the 400x200 pixel size set
	// in both constructors. QuickFilterVisible and Menu carry MetaPropertyName values equal to the
	// AX2 and AX9 constants used in metadata. Properties with a ClientScriptFormat, such as
	// FooterVisible with "{0}.showFooter({1});", are given JSON-formatted values.
	[PageDesigner(typeof(TreeGridToolsPageDesigner))]
	[DesignModeProperty(Name = "Width", DefValue = "400")]
	[DesignModeProperty(Name = "Height", DefValue = "200")]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Server, ForeignPackageEditMode = ForeignPackageEditMode.OnlyValues)]
	[DesignModeProperty(Name = "FooterVisible", Position = 3, Group = "Appearance", ClientScriptFormat = "{0}.showFooter({1});", DefValue = true, UsageType = DesignModeUsageType.Client, FormatType = DesignModePropertyScriptFormatType.Json)]
	[DesignModeProperty(Name = "QuickFilterVisible", MetaPropertyName = "AX2", Position = 7, Group = "Appearance", ClientScriptFormat = "{0}.showQuickFilter({1});", DefValue = true, UsageType = DesignModeUsageType.Client, FormatType = DesignModePropertyScriptFormatType.Json)]
	[DesignModeProperty(Name = "ToolbarVisible", Position = 6, Group = "Appearance", ClientScriptFormat = "{0}.showToolbar({1});", DefValue = true, UsageType = DesignModeUsageType.Client, FormatType = DesignModePropertyScriptFormatType.Json)]
	[DesignModeProperty(Name = "EnableDragDrop", Position = 7, Group = "Behaviour", DefValue = false, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "EnableInnerDragDrop", Position = 6, Group = "Behaviour", DefValue = false, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "EnableEditing", Position = 5, Group = "Behaviour", DefValue = false, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "DragDropMode", Position = 8, Group = "Behaviour", DefValue = TreeGridDragDropMode.Normal, UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "HideHeaders", Position = 8, Group = "Appearance", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "Draggable", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "SplitterSize", Position = 8)]
	[DesignModeProperty(Name = "HasSplitter", Position = 7)]
	[DesignModeProperty(Name = "Collapsed", Position = 1, Group = "Behaviour")]
	[DesignModeProperty(Name = "Menu", MetaPropertyName = "AX9", UsageType = DesignModeUsageType.Server, InnerProperty = true)]
	public abstract class TreeGridPanelBase : PanelBase
	{
		#region Fields

		/// <summary>
		/// Имя свойства, определяющего видимость футера
		/// </summary>
		private const string FooterVisiblePropertyName = "AX1";

		/// <summary>
		/// Имя свойства, определяющего видимость быстрого фильтра
		/// </summary>
		private const string QuickFilterVisiblePropertyName = "AX2";

		/// <summary>
		/// Имя свойства, определяющего видимость toolbar'a
		/// </summary>
		private const string ToolbarVisiblePropertyName = "AX3";

		// Metadata key for EnableDragDrop. WriteMetaData writes under it and ApplyMetaDataValue
		// matches on it, so the two must keep the same string.
		private const string EnableDragDropPropertyName = "AX4";

		private const string EnableInnerDragDropPropertyName = "AX5";

		private const string EnableEditingPropertyName = "AX6";

		private const string DragDropModePropertyName = "AX7";

		private const string HideHeadersPropertyName = "AX8";

		private const string MenuPropertyName = "AX9";

		// Prefix for the per-item keys inside the AX9 menu object. WriteMetaData appends a 1-based
		// index, so the first item is written as "AX101" and the second as "AX102".
		// ApplyMetaDataValue never matches these names; it reads the entries in order.
		private const string MenuUIdPropertyName = "AX10";

		// UIds of menu items read from metadata, kept in stored order. They stay unresolved until
		// CompleteApplyingMetaDataValues, and the field is null until an AX9 entry has been read.
		private Collection<Guid> _menuUIds;

		// These protected default fields are the fallbacks for the matching getters and the
		// default arguments passed to both config writers, so a subclass can change a default in
		// one place. The copy constructor also compares against them.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultFooterVisible = true;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultQuickFilterVisible = true;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultToolbarVisible = true;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultEnableDragDrop;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultEnableInnerDragDrop;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultEnableEditing;

		// Left at the enum's zero value unless a subclass assigns it.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected TreeGridDragDropMode _defaultDragDropMode;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultHideHeaders;
		
		// Raw selection JSON from the last postback. Only LoadPostData sets it, and only when the
		// posted value is non-empty.
		private string _selectedNodesJson;

		private MenuBaseCollection _menu;

		// When false, SelectedNodes must reload from SelectedNodesJson. LoadPostData clears it
		// whenever new JSON arrives.
		private bool _isSelectedNodesInitialized;

		// Created once and reused, so each reload calls Load on the same instance.
		private TreeGridNodeCollection _selectedNodes;

		#endregion

		#region Constructors

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		protected TreeGridPanelBase() {
			// Sets the 400x200 pixel default size, matching the Width and Height DefValue in the
			// class attributes.
			_defaultWidth = new Unit(400, UnitType.Pixel);
			_defaultHeight = new Unit(200, UnitType.Pixel);
		}

		/// <summary>
		/// Конструктор копирования.
		/// </summary>
		/// <param name="source">Объект <see cref="TreeGridPanelBase" />,
		/// из которого необходимо скопировать сойства.</param>
		protected TreeGridPanelBase(TreeGridPanelBase source) : base(source) {
			// Repeats the default size because the copy constructor does not chain to the
			// parameterless one.
			_defaultWidth = new Unit(400, UnitType.Pixel);
			_defaultHeight = new Unit(200, UnitType.Pixel);
			// Copies only values that differ from a default, so the copy's ViewState gets entries
			// only where the source deviates. The comparison uses this object's default fields as
			// they stand during base construction, before any derived constructor body has run.
			// The source values come through the virtual getters.
			if (source.FooterVisible != _defaultFooterVisible) {
				FooterVisible = source.FooterVisible;
			}
			if (source.QuickFilterVisible != _defaultFooterVisible) {
				QuickFilterVisible = source.QuickFilterVisible;
			}
			if (source.ToolbarVisible != _defaultToolbarVisible) {
				ToolbarVisible = source.ToolbarVisible;
			}
			if (source.EnableDragDrop != _defaultEnableDragDrop) {
				EnableDragDrop = source.EnableDragDrop;
			}
			if (source.EnableInnerDragDrop != _defaultEnableInnerDragDrop) {
				EnableInnerDragDrop = source.EnableInnerDragDrop;
			}
			if (source.EnableEditing != _defaultEnableEditing) {
				EnableEditing = source.EnableEditing;
			}
			if (source.DragDropMode != _defaultDragDropMode) {
				DragDropMode = source.DragDropMode;
			}
			if (source.HideHeaders != _defaultHideHeaders) {
				HideHeaders = source.HideHeaders;
			}
		}

		#endregion

		#region Properties: Protected

		// Null until a postback carries a non-empty selection value.
		protected string SelectedNodesJson {
			get {
				return _selectedNodesJson;
			}
		}

		#endregion

		#region Properties: Internal

		[DefaultValue("")]
		internal string SelModelHidden {
			get {
				return this.UniqueID + "_SM";
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// False to turn off column resizing for the whole treegrid (defaults to true).
		/// </summary>
		[Description("False to turn off column resizing for the whole treegrid (defaults to true).")]
		[DefaultValue(true)]
		public virtual bool EnableColumnResize {
			get {
				// An absent ViewState key means the hard default true, not a default field.
				object value = ViewState["EnableColumnResize"];
				return (value == null) ? true : (bool)value;
			}
			set {
				ViewState["EnableColumnResize"] = value;
			}
		}

		/// <summary>
		/// True to enable drag and drop of rows (defaults to false).
		/// </summary>
		[Description("True to enable drag and drop of rows.")]
		[DefaultValue(false)]
		public virtual bool EnableDragDrop {
			get {
				object value = ViewState["EnableDragDrop"];
				// Falls back to _defaultEnableDragDrop, so a subclass default applies until a
				// value is stored.
				return (value != null) ? (bool)value : _defaultEnableDragDrop;
			}
			set {
				ViewState["EnableDragDrop"] = value;
			}
		}

		[DefaultValue(false)]
		public virtual bool EnableInnerDragDrop {
			get {
				object value = ViewState["EnableInnerDragDrop"];
				return (value != null) ? (bool)value : _defaultEnableInnerDragDrop;
			}
			set {
				ViewState["EnableInnerDragDrop"] = value;
			}
		}

		// The attribute names SetEnableEditing, which queues a setEnableEditing client call with
		// the new value.
		[AjaxEventUpdate(MethodName = "SetEnableEditing")]
		[DefaultValue(false)]
		public virtual bool EnableEditing {
			get {
				object value = ViewState["EnableEditing"];
				return (value != null) ? (bool)value : false;
			}
			set {
				ViewState["EnableEditing"] = value;
			}
		}

		/// <summary>
		/// True to enable the drop down button for menu in the headers (defaults to true).
		/// </summary>
		[Description("True to enable the drop down button for menu in the headers.")]
		[DefaultValue(true)]
		public virtual bool EnableHdMenu {
			get {
				object value = ViewState["EnableHdMenu"];
				return (value == null) ? true : (bool)value;
			}
			set {
				ViewState["EnableHdMenu"] = value;
			}
		}

		/// <summary>
		/// Returns the Menu object.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual MenuBaseCollection Menu {
			get {
				// Builds the collection on first access and attaches the add, insert and remove
				// handlers once. Each new collection gets a fresh Guid UId and an ID of "c" plus
				// the Guid's 32 hex digits in "N" format, which has no hyphens.
				if (_menu == null) {
					_menu = new MenuBaseCollection();
					_menu.Owner = this;
					_menu.UId = Guid.NewGuid();
					_menu.ID = "c" + _menu.UId.ToString("N");
					_menu.AfterItemAdd += AfterItemAdd;
					_menu.AfterItemInsert += AfterItemInsert;
					_menu.AfterItemRemove += AfterItemRemove;
				}
				return _menu;
			}
		}

		/// <summary>
		/// To hide the treegrid's header (defaults to false).
		/// </summary>
		[Description("True to hide the treegrid's header (defaults to false).")]
		[DefaultValue(false)]
		public virtual bool HideHeaders {
			get {
				object value = ViewState["HideHeaders"];
				return (value != null) ? (bool)value : _defaultHideHeaders;
			}
			set {
				ViewState["HideHeaders"] = value;
			}
		}

		/// <summary>
		/// To hide the treegrid's row borders (defaults to false).
		/// </summary>
		[Description("True to hide the treegrid's header (defaults to false).")]
		[DefaultValue(false)]
		public virtual bool HideRowBorders {
			get {
				object value = ViewState["HideRowBorders"];
				return (value != null) ? (bool)value : false;
			}
			set {
				ViewState["HideRowBorders"] = value;
			}
		}

		/// <summary>
		/// The minimum width a column can be resized to (defaults to 25).
		/// </summary>
		[Description("The minimum width a column can be resized to. Defaults to 25.")]
		[DefaultValue(25)]
		public virtual int MinColumnWidth {
			get {
				object value = ViewState["MinColumnWidth"];
				// No range check is made, so any int stored here is sent to the client unchanged.
				return (value != null) ? (int)value : 25;
			}
			set {
				ViewState["MinColumnWidth"] = value;
			}
		}

		/// <summary>
		/// <c>true</c> to stripe the rows (defaults to true).
		/// </summary>
		[Description("True to stripe the rows. Default is true.")]
		[DefaultValue(true)]
		public virtual bool StripeRows {
			get {
				object value = ViewState["StripeRows"];
				return (value == null) ? true : (bool)value;
			}
			set {
				ViewState["StripeRows"] = value;
			}
		}

		[DefaultValue(TreeGridSelectionMode.MultiRows)]
		public virtual TreeGridSelectionMode SelectionMode {
			get {
				// With nothing stored, MultiRows is returned; WriteInitialConfig uses the same
				// value as its default.
				object value = ViewState["SelectionMode"];
				if (value != null) {
					return (TreeGridSelectionMode)value;
				} else {
					return TreeGridSelectionMode.MultiRows;
				}
			}
			set {
				ViewState["SelectionMode"] = value;
			}
		}

		[DefaultValue(TreeGridDragDropMode.Normal)]
		public virtual TreeGridDragDropMode DragDropMode {
			get {
				object value = ViewState["DragDropMode"];
				return (value != null) ? (TreeGridDragDropMode)value : _defaultDragDropMode;
			}
			set {
				ViewState["DragDropMode"] = value;
			}
		}

		/// <summary>
		/// Показывает футер слева снизу грида
		/// </summary>
		[Description("Show TreeGridFooter")]
		[DefaultValue(true)]
		public virtual bool FooterVisible {
			get {
				object value = ViewState["FooterVisible"];
				return (value != null) ? (bool)value : _defaultFooterVisible;
			}
			set {
				ViewState["FooterVisible"] = value;
			}
		}

		[Description("Show QuickFilter")]
		[DefaultValue(true)]
		public virtual bool QuickFilterVisible {
			get {
				object value = ViewState["QuickFilterVisible"];
				return (value != null) ? (bool)value : _defaultQuickFilterVisible;
			}
			set {
				ViewState["QuickFilterVisible"] = value;
			}
		}
		/// <summary>
		/// Показать TreeGridToolbar
		/// </summary>
		[Description("Show TreeGridToolbar")]
		[DefaultValue(true)]
		public virtual bool ToolbarVisible {
			get {
				object value = ViewState["ToolbarVisible"];
				return (value != null) ? (bool)value : _defaultToolbarVisible;
			}
			set {
				ViewState["ToolbarVisible"] = value;
			}
		}

		[DefaultValue(true)]
		public virtual bool ShowAutoWidthMenu {
			get {
				object value = ViewState["ShowAutoWidthMenu"];
				return (value == null) ? true : (bool)value;
			}
			set {
				ViewState["ShowAutoWidthMenu"] = value;
			}
		}

		[DefaultValue(true)]
		public virtual bool ShowMultiLineMenu {
			get {
				object value = ViewState["ShowMultiLineMenu"];
				return (value == null) ? true : (bool)value;
			}
			set {
				ViewState["ShowMultiLineMenu"] = value;
			}
		}

		[DefaultValue(true)]
		public virtual bool ShowSummariesMenu {
			get {
				object value = ViewState["ShowSummariesMenu"];
				return (value == null) ? true : (bool)value;
			}
			set {
				ViewState["ShowSummariesMenu"] = value;
			}
		}

		public TreeGridNodeCollection SelectedNodes {
			get {
				// After the first parse the cached collection is returned until LoadPostData
				// clears the flag. Without a postback, Load receives the null SelectedNodesJson.
				if (_isSelectedNodesInitialized) {
					return _selectedNodes;
				}
				if (_selectedNodes == null) {
					_selectedNodes = new TreeGridNodeCollection(false);
				}
				_selectedNodes.Load(SelectedNodesJson);
				_isSelectedNodesInitialized = true;
				return _selectedNodes;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void Render(HtmlTextWriter writer) {
			// The id and name are wrapped in single quotes and the value starts empty. The name
			// equals UniqueID + "_SM", the key LoadPostData reads. The input is written before the
			// base control's markup.
			string hiddenId = "'" + UniqueID + "_SM'";
			writer.Write("<INPUT type=hidden id=" + hiddenId + " name=" + hiddenId + " value = ''/>");
			base.Render(writer);
		}

		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			// The base result is returned unchanged, so the selection value never affects the
			// return value.
			Boolean result = base.LoadPostData(postDataKey, postCollection);
			string nodesDataString = ControlUtilities.HtmlDecode(postCollection[UniqueID + "_SM"]);
			// A missing or empty value leaves the previous JSON and the cached SelectedNodes
			// untouched.
			if (!string.IsNullOrEmpty(nodesDataString)) {
				_selectedNodesJson = nodesDataString;
				_isSelectedNodesInitialized = false;
			}
			return result;
		}

		protected override void SweepControls(WebControl item) {
			base.SweepControls(item);
			// The style block is registered only outside design mode and only when Ext.IsIE6 is
			// true. It is registered under the fixed key "treegrid-header-offset-fix".
			if (!this.DesignMode && Ext.IsIE6) {
				ScriptManager.RegisterClientStyleBlock("treegrid-header-offset-fix", ".x-treegrid-header-offset {width: auto;}");
			}
		}

		protected override void CloneChildControls(PageControl source) {
			// Does not call base. It clones each source menu item into this panel through the Menu
			// property, whose collection has this panel's add handlers attached.
			foreach (BaseMenuItem item in ((TreeGridPanelBase)source).Menu) {
				Menu.Add((BaseMenuItem)item.Clone());
			}
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Names not matched here are left to the base call above, which has already run.
			switch (reader.CurrentName) {
				case FooterVisiblePropertyName:
					FooterVisible = reader.GetBoolValue();
					break;
				case QuickFilterVisiblePropertyName:
					QuickFilterVisible = reader.GetBoolValue();
					break;
				case ToolbarVisiblePropertyName:
					ToolbarVisible = reader.GetBoolValue();
					break;
				case EnableDragDropPropertyName:
					EnableDragDrop = reader.GetBoolValue();
					break;
				case EnableInnerDragDropPropertyName:
					EnableInnerDragDrop = reader.GetBoolValue();
					break;
				case EnableEditingPropertyName:
					EnableEditing = reader.GetBoolValue();
					break;
				case DragDropModePropertyName:
					DragDropMode = reader.GetEnumValue<TreeGridDragDropMode>();
					break;
				case HideHeadersPropertyName:
					HideHeaders = reader.GetBoolValue();
					break;
				case MenuPropertyName:
					// AX9 is a nested object. ReadInto enters it, and each entry is read as a Guid
					// in order until Read returns an empty string. ReadOut then leaves the object.
					// Entry names are not checked, and a new list replaces any earlier one.
					string readIntoResult = reader.ReadInto();
					_menuUIds = new Collection<Guid>();
					while (!string.IsNullOrEmpty(readIntoResult)) {
						Guid itemUid = reader.GetGuidValue();
						_menuUIds.Add(itemUid);
						readIntoResult = reader.Read();
					}
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Runs only when at least one UId was read, so a menu with no stored items keeps its
			// current contents. Menu is cleared, then each UId is resolved with
			// FindPageControlByUId. A UId that is not found, or that names a control which is not
			// a BaseMenuItem, is skipped silently.
			if ((_menuUIds != null) && (_menuUIds.Count > 0)) {
				Menu.Clear();
				foreach (Guid menuItemUId in _menuUIds) {
					BaseMenuItem item = FindPageControlByUId(menuItemUId) as BaseMenuItem;
					if (item != null) {
						Menu.Add(item);
					}
				}
			}
		}

		protected virtual void AfterItemAdd(Observable item) {
			this.Controls.Add(item);
		}

		// Both checks prevent duplicates when an item is already a child control or already listed
		// in LazyItems.
		protected virtual void AfterItemAdd(BaseMenuItem item) {
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		// The menu index is used as the position in both Controls and LazyItems. An item already
		// in Controls keeps its current position there.
		protected virtual void AfterItemInsert(int index, BaseMenuItem item) {
			if (!Controls.Contains(item)) {
				Controls.AddAt(index, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(index, item);
			}
		}

		// The item is removed only from LazyItems and stays in Controls.
		protected virtual void AfterItemRemove(BaseMenuItem item) {
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		protected virtual void SetEnableEditing (bool enable) {
			// With ClientID "grid1" and enable true, this queues "grid1.setEnableEditing(true);".
			AddScript("{0}.setEnableEditing({1});", this.ClientID, Json.Serialize(enable));
		}

		#endregion

		#region Methods: Public

		// Each setting is written with its default, matching the getter fallbacks and the
		// protected default fields. The menu is serialized through ItemCollectionJsonConverter
		// with a null default.
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("selModelHidden", SelModelHidden, string.Empty);
			writer.WriteValue("enableColumnResize", EnableColumnResize, true);
			writer.WriteValue("enableDragDrop", EnableDragDrop, _defaultEnableDragDrop);
			writer.WriteValue("enableInnerDragDrop", EnableInnerDragDrop, _defaultEnableInnerDragDrop);
			writer.WriteValue("enableEditing", EnableEditing, _defaultEnableEditing);
			writer.WriteValue("enableHdMenu", EnableHdMenu, true);
			writer.WriteValue("hideHeaders", HideHeaders, _defaultHideHeaders);
			writer.WriteValue("hideRowBorders", HideRowBorders, false);
			writer.WriteValue("minColumnWidth", MinColumnWidth, 25);
			writer.WriteValue("stripeRows", StripeRows, true);
			writer.WriteValue("selectionMode", SelectionMode, TreeGridSelectionMode.MultiRows);
			writer.WriteValue("dragDropMode", DragDropMode, _defaultDragDropMode);
			writer.WriteValue("footerVisible", FooterVisible, _defaultFooterVisible);
			writer.WriteValue("quickFilterVisible", QuickFilterVisible, _defaultQuickFilterVisible);
			writer.WriteValue("toolbarVisible", ToolbarVisible, _defaultToolbarVisible);
			writer.WriteValue("showAutoWidthMenu", ShowAutoWidthMenu, true);
			writer.WriteValue("showMultiLineMenu", ShowMultiLineMenu, true);
			writer.WriteValue("showSummariesMenu", ShowSummariesMenu, true);
			writer.WriteValue("menuConfig", new ItemCollectionJsonConverter(), Menu, null);
		}

		// Settings are written under the AX keys, then the AX9 object holds one UId string per
		// menu item, numbered from 1. ApplyMetaDataValue reads these entries back by position, so
		// their order is the menu order.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(FooterVisiblePropertyName, FooterVisible, _defaultFooterVisible);
			writer.WriteValue(QuickFilterVisiblePropertyName, QuickFilterVisible, _defaultQuickFilterVisible);
			writer.WriteValue(ToolbarVisiblePropertyName, ToolbarVisible, _defaultToolbarVisible);
			writer.WriteValue(EnableDragDropPropertyName, EnableDragDrop, _defaultEnableDragDrop);
			writer.WriteValue(EnableInnerDragDropPropertyName, EnableInnerDragDrop, _defaultEnableInnerDragDrop);
			writer.WriteValue(EnableEditingPropertyName, EnableEditing, _defaultEnableEditing);
			writer.WriteValue(DragDropModePropertyName, DragDropMode, _defaultDragDropMode);
			writer.WriteValue(HideHeadersPropertyName, HideHeaders, _defaultHideHeaders);
			writer.WriteStartObject(MenuPropertyName);
			int i = 1;
			foreach (BaseMenuItem item in Menu) {
				writer.WriteValue(MenuUIdPropertyName + i.ToString(), item.UId.ToString(), string.Empty);
				i++;
			}
			writer.WriteFinishObject();
		}

		// The direct cast throws InvalidCastException when the control is not a BaseMenuItem. The
		// same holds for InsertItem and RemoveItem.
		public override void AddItem(PageControl pageControl) {
			Menu.Add((BaseMenuItem)pageControl);
		}

		public override void InsertItem(int index, PageControl pageControl) {
			Menu.Insert(index, (BaseMenuItem)pageControl);
		}

		public override void RemoveItem(PageControl pageControl) {
			Menu.Remove((BaseMenuItem)pageControl);
		}

		/// <summary>
		/// Выделяет узел по идентификатору.
		/// </summary>
		public void SelectNode(string nodeId) {
			// The node id is JSON-serialized, so it reaches the client as a quoted string: "n1"
			// gives selectNodeById("n1",false). Client events are not disabled.
			AddScript("{0}.selectNodeById({1},false);", ClientID, Json.Serialize(nodeId));
		}

		/// <summary>
		/// Выделяет узел по идентификатору.
		/// </summary>
		public void SelectNode(string nodeId, bool disableEvents) {
			// disableEvents is serialized, so true gives selectNodeById("n1",true).
			AddScript("{0}.selectNodeById({1},{2});", ClientID, Json.Serialize(nodeId), Json.Serialize(disableEvents));
		}

		/// <summary>
		/// Очищает содержимое дерева перед загрузкой новой информации
		/// </summary>
		public void Clear() {
			// Queues only a client call. The server-side SelectedNodes and SelectedNodesJson are
			// not changed.
			ScriptManager.AddScript("{0}.clear();", ClientID);
		}

		/// <summary>
		/// Перерисовывает данные в гриде
		/// </summary>
		public void RerenderData() {
			ScriptManager.AddScript("{0}.rerenderData();", ClientID);
		}

		/// <summary>
		/// Установка видимости столбца в гриде.
		/// </summary>
		/// <param name="columnName">Имя столбца (dataIndex).</param>
		/// <param name="visible"><c>true</c>если столбец отображается.</param>
		public virtual void SetColumnVisible(string columnName, bool visible) {
			string getScriptFormat = "{0}.setColumnVisible({1},{2});";
			AddScript(getScriptFormat, ClientID,
				Json.Serialize(columnName), Json.Serialize(visible));
		}

		/// <summary>
		/// Установка ширины столбца в гриде.
		/// </summary>
		/// <param name="columnName">Имя столбца (dataIndex).</param>
		/// <param name="width">Ширина столбца в пикселах.</param>
		public virtual void SetColumnWidth(string columnName, int width) {
			string getScriptFormat = "{0}.setColumnWidth({1},{2});";
			// The width is passed as an int without JSON serialization, so 120 gives
			// setColumnWidth("name",120).
			AddScript(getScriptFormat, ClientID,
				Json.Serialize(columnName), width);
		}

		public void DeleteSelectedNodes() {
			// Only the client removes the nodes. SelectedNodes keeps its cached contents until the
			// next postback.
			AddScript("{0}.deleteSelectedNodes();", ClientID);
		}

		public virtual void ShowSummary(bool visible) {
			AddScript("{0}.showSummary({1});", ClientID, Json.Serialize(visible));
		}

		public virtual void EnableColumnAutowidth(bool enabled) {
			AddScript("{0}.enableColumnAutowidth({1});", ClientID, Json.Serialize(enabled));
		}

		public virtual void EnableMultiline(bool enable) {
			AddScript("{0}.enableMultiline({1});", ClientID, Json.Serialize(enable));
		}

		// <summary>
		// Перезагружает выделенный узел. </summary>
		public virtual void ReloadSelectedNode() {
			// The script reads selModel.activeNode directly; the server does not check whether a
			// node is selected.
			AddScript("{0}.selModel.activeNode.reload();", ClientID);
		}

		#endregion
	}

	#endregion
}
