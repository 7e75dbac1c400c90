using System;

namespace Norlelia.UI.WebControls.Controls
{
	#region Class: TabHeader

	#region Attributes

	// MetaPropertyName points each designer property at one of the metadata key constants below.
	// Those same keys are used by WriteMetaData and ApplyMetaDataValue, so changing a constant's
	// value leaves previously saved metadata unreadable under its old key.
	[Norlelia.Core.DesignModeProperty(Name = "AjaxEvents", UsageType = Core.DesignModeUsageType.Advanced,
		MetaPropertyName = TabHeader.AjaxEventsPropertyName)]

	[Norlelia.Core.DesignModeProperty(Name = "ActiveTabHeaderIndex", UsageType = Core.DesignModeUsageType.Advanced,
		MetaPropertyName = TabHeader.ActiveTabHeaderIndexPropertyName)]

	[Norlelia.Core.DesignModeProperty(
		Name = nameof(Caption),
		Position = 1,
		UsageType = Norlelia.Core.DesignModeUsageType.Normal,
		FormatType = Norlelia.Core.DesignModePropertyScriptFormatType.String,
		ForeignPackageEditMode = Core.ForeignPackageEditMode.Inactive)]
	[Norlelia.Core.DesignModeProperty(Name = "HelpContextId", UsageType = Core.DesignModeUsageType.ForRuntime)]

	[Norlelia.Core.DesignModeClass(UsageType = Core.DesignModeUsageType.Advanced)]
	[PageDesigner(typeof(TabHeaderControlPageDesigner))]
	[Norlelia.Core.DesignModeProperty(Name = "ShowMenuItemCaption", MetaPropertyName = ShowMenuItemCaptionPropertyName,
		FormatType = Core.DesignModePropertyScriptFormatType.String, DefValue = false, UsageType = Core.DesignModeUsageType.ForRuntime, Group = "Appearance",
		Position = 7)]

	[Norlelia.Core.DesignModeProperty(Name = "Tag", Group = "Data",
		UsageType = Core.DesignModeUsageType.Normal)]
	[Norlelia.Core.DesignModeProperty(Name = "Enabled", Position = 9,
		FormatType = Core.DesignModePropertyScriptFormatType.String,
		UsageType = Core.DesignModeUsageType.Normal, DefValue = true)]
	[Norlelia.Core.DesignModeProperty(Name = "Hidden", Position = 10,
		UsageType = Core.DesignModeUsageType.Normal, DefValue = false)]
	[Norlelia.Core.DesignModeProperty(Name = "Image", Position = 4, Group = "Appearance",
		ValuesProvider = "ControlImageProvider",
		UsageType = Core.DesignModeUsageType.Normal, Editor = "xtype=controlimageedit;dataProvider=controlimagedataprovider",
		FormatType = Core.DesignModePropertyScriptFormatType.String, ClientScriptFormat = "{0}.setImage({1});")]
	[Norlelia.Core.DesignModeProperty(Name = "Menu",
		InnerProperty = true,
		MetaPropertyName = MenuUIdsPropertyName,
		UsageType = Core.DesignModeUsageType.Advanced)]
	[InstanceOf(ClassName = "Norlelia.TabHeader")]

	[Norlelia.Core.DesignModeProperty(Name = nameof(AllowDraggingTabHeaders),
		DefValue = false,
		MetaPropertyName = AllowDraggingTabHeadersPropertyName,
		UsageType = Core.DesignModeUsageType.Advanced, Group = "Behaviour")]
	[Norlelia.Core.DesignModeProperty(Name = nameof(TabHeaders),
		InnerProperty = true,
		MetaPropertyName = TabHeaderUIdsPropertyName,
		UsageType = Core.DesignModeUsageType.Advanced)]

	#endregion

	/// <summary>
	/// Represents the tab header control.
	/// </summary>
	public class TabHeader : Norlelia.UI.WebControls.Controls.Component, IContainerControl
	{
		#region Constants: private

		/// <summary>
		/// Name property 'AjaxEvents' in metaData.
		/// </summary>
		private const string AjaxEventsPropertyName = "DW1";

		/// <summary>
		/// Name property 'ActiveTabHeaderIndex' in metaData.
		/// </summary>
		private const string ActiveTabHeaderIndexPropertyName = "DW2";

		/// <summary>
		/// Name property 'AllowDraggingTabHeaders' in metaData.
		/// </summary>
		private const string AllowDraggingTabHeadersPropertyName = "DW3";

		/// <summary>
		/// Название свойства, содержащего id дочерних заголовков вкладок.
		/// </summary>
		private const string TabHeaderUIdsPropertyName = "DW4";

		/// <summary>
		/// Название свойства, содержащего id дочернего заголовка вкладки.
		/// </summary>
		private const string TabHeaderUIdPropertyName = "DW5";

		/// <summary>
		/// Название свойства, содержащего Tag.
		/// </summary>
		private const string TagPropertyName = "DW6";
		
		/// <summary>
		/// Name property 'Menu' in metaData.
		/// </summary>
		private const string MenuUIdsPropertyName = "DW7";
		
		/// <summary>
		/// Name property 'Menu' in metaData.
		/// </summary>
		private const string MenuUIdPropertyName = "DW8";
		
		/// <summary>
		/// Name property 'Image' in metaData.
		/// </summary>
		private const string ControlImagePropertyName = "DW10";

		/// <summary>
		/// Name property 'ShowMenuItemCaptionPropertyName' in metaData.
		/// </summary>
		private const string ShowMenuItemCaptionPropertyName = "DW11";

		/// <summary>
		/// Name property 'TabHeaders' in metaData.
		/// </summary>
		private const string TabHeadersUIdPropertyName = "DW12";

		/// <summary>
		/// Name property 'Menu' in metaData.
		/// </summary>
		private const string MenusUIdPropertyName = "DW13";

		#endregion

		#region Fields: private

		/// <summary>
		/// UId of the nested tab headers.
		/// </summary>
		private System.Collections.ObjectModel.Collection<Guid> _tabHeadersUIds;

		/// <summary>
		/// UId of the nested menu items.
		/// </summary>
		private System.Collections.ObjectModel.Collection<Guid> _menuUIds;

		/// <summary>
		/// Default value of the <see cref="ShowMenuItemCaption"/> property.
		/// </summary>
		private bool _defaultShowMenuItemCaption = false;

		/// <summary>
		/// Nested tab headers.
		/// </summary>
		private TabHeaderCollection _tabHeaders;

		/// <summary>
		/// Menu items.
		/// </summary>
		private MenuBaseCollection _menu;

		/// <summary>
		/// Server-side ajax events.
		/// </summary>
		private TabHeaderAjaxEvents _ajaxEvents;

		#endregion

		#region Fields: protected

		/// <summary>
		/// Default value of the <see cref="AllowDraggingTabHeaders"/> property.
		/// </summary>
		[CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
		 Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultAllowDraggingTabHeaders = false;

		/// <summary>
		/// the default active tab header index.
		/// </summary>
		[CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
		 Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected int _defaultActiveTabHeaderIndex = -1;

		#endregion

		#region Constructors: public

		/// <summary>
		/// Initializes a new instance of the <see cref="TabHeader"/> class.
		/// </summary>
		public TabHeader() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabHeader"/> class.
		/// </summary>
		public TabHeader(string caption)
		{
			// The string caption is converted with LocalizableString's explicit conversion.
			Caption = (Common.LocalizableString)caption;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabHeader"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		public TabHeader(TabHeader source) : base(source)
		{
			// This reads the field rather than the property, because the AjaxEvents getter would
			// create an empty events object on the source.
			if (source._ajaxEvents != null) {
			    AjaxEvents = new TabHeaderAjaxEvents(source._ajaxEvents);
			}
			// Only values that differ from the defaults are stored, so the copy's ViewState stays
			// empty for default settings. A source with tabs and no stored index reports 0, and
			// that 0 is stored explicitly in the copy.
			if (source.ActiveTabHeaderIndex != _defaultActiveTabHeaderIndex) {
				ActiveTabHeaderIndex = source.ActiveTabHeaderIndex;
			}
			if (source.AllowDraggingTabHeaders != _defaultAllowDraggingTabHeaders) {
				AllowDraggingTabHeaders = source.AllowDraggingTabHeaders;
			}
			if (source.ShowMenuItemCaption != _defaultShowMenuItemCaption) {
				ShowMenuItemCaption = source.ShowMenuItemCaption;
			}

			// The image is always copied into a new instance. Reading source.Image creates and
			// stores an empty ControlImage on the source if it had none.
			Image = new ControlImage(source.Image);
		}

		#endregion

		#region Properties: ReadOnly

		/// <summary>
		/// get the client XType value of control.
		/// </summary>
		public override string XTypeName {
			get {
				return "tabheader";
			}
		}

		#endregion

		#region Properties: public

		/// <summary>
		/// Header text.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public override Common.LocalizableString Caption {
			get { return base.Caption; }
			set { base.Caption = value; }
		}

		/// <summary>
		/// True to ShowMenuItemCaption for this item (defaults to false).
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public virtual bool ShowMenuItemCaption {
			get {
				// A null ViewState entry means the value was never set, so the field default is
				// used and nothing is persisted.
				var viewValue = ViewState["ShowMenuItemCaption"];
				return viewValue != null ? (bool)viewValue : _defaultShowMenuItemCaption;
			}
			set {
				ViewState["ShowMenuItemCaption"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		/// <value>The image.</value>
		[System.ComponentModel.TypeConverter(typeof(ControlImageConverter))]
		[AjaxEventUpdate(MethodName = "SetImage")]
		[System.ComponentModel.NotifyParentProperty(true)]
		public ControlImage Image {
			get {
				// The image is created on first read and kept in ViewState, so the getter never
				// returns null. Changes made through the returned instance stay in ViewState.
				if (ViewState["Image"] == null) {
				   ViewState["Image"] = new ControlImage();
				}
                return (ControlImage)ViewState["Image"];
			}
			set {
				ViewState["Image"] = value;
			}
		}

		/// <summary>
		/// True to Collection of TabHeader.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		[System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerDefaultProperty)]
		virtual public TabHeaderCollection TabHeaders {
			get {
				// The collection is created lazily with a random UId, and ID is "c" followed by
				// that UId's 32 hex digits without hyphens. ApplyMetaDataValue may later replace
				// the UId from metadata.
				if (_tabHeaders == null) {
					_tabHeaders = new TabHeaderCollection();
					_tabHeaders.UId = Guid.NewGuid();
					_tabHeaders.ID = "c" + _tabHeaders.UId.ToString("N");

					// The handlers are attached only when the collection is created, so each fires
					// once per change. They keep Controls and LazyItems in step with the tab
					// headers.
					_tabHeaders.AfterItemAdd += AfterItemAdd;
					_tabHeaders.AfterItemInsert += AfterItemInsert;
					_tabHeaders.AfterItemRemove += AfterItemRemove;
				}
				return _tabHeaders;
			}
		}

		/// <summary>
		/// True to ActiveTabHeaderIndex for this item (defaults to -1).
		/// </summary>
		[System.ComponentModel.DefaultValue(-1)]
		public virtual int ActiveTabHeaderIndex {
			get {
				var viewValue = ViewState["ActiveTabHeaderIndex"];
				if (viewValue != null) {
					return (int)viewValue;
				}
				// With no stored value the index is 0 when any tab exists, otherwise -1. For
				// example, two tabs and nothing set gives 0. Reading TabHeaders here creates the
				// collection if needed.
				return TabHeaders.Count != 0 ? 0 : _defaultActiveTabHeaderIndex;
			}
			set {
				ViewState["ActiveTabHeaderIndex"] = value;
			}
		}

		#region Property: AllowDraggingTabHeaders

		/// <summary>
		/// True to AllowDraggingTabHeaders (defaults to false).
		/// </summary>
		[System.ComponentModel.Description("True to allow dragging tabs (defaults to false).")]
		[System.ComponentModel.DefaultValue(false)]
		public virtual bool AllowDraggingTabHeaders {
			get {
				var viewValue = ViewState["AllowDraggingTabHeaders"];
				return viewValue != null ? (bool)viewValue : _defaultAllowDraggingTabHeaders;
			}
			set {
				ViewState["AllowDraggingTabHeaders"] = value;
			}
		}

		#endregion

		/// <summary>
		/// The collection of menu items.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		[System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[System.ComponentModel.NotifyParentProperty(true)]
		virtual public MenuBaseCollection Menu {
			get {
				// The menu collection is created lazily in the same way as TabHeaders, with this
				// control as its Owner.
				if (_menu == null) {
					_menu = new MenuBaseCollection();
					_menu.Owner = this;
					_menu.UId = Guid.NewGuid();
					_menu.ID = "c" + _menu.UId.ToString("N");

					_menu.AfterItemAdd += AfterMenuItemAdd;
					_menu.AfterItemInsert += AfterMenuItemInsert;
					_menu.AfterItemRemove += AfterMenuItemRemove;
				}
				return _menu;
			}
		}

		/// <summary>
		/// Local AjaxEvents object.
		/// </summary>
		[System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[ViewStateMember]
		[System.ComponentModel.Description("Server-side AjaxEventHandlers")]
		public TabHeaderAjaxEvents AjaxEvents {
			get {
				// The events object is created on first read, so this getter never returns null.
				// If the control already tracks ViewState, tracking starts now so later changes
				// are saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new TabHeaderAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			} private set {
				// The value is dereferenced immediately, so it must not be null.
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		#region Methods: protected

		/// <summary>
		/// Clones the menu items and nested tab headers of the source.
		/// </summary>
		/// <param name="source">The source.</param>
		protected override void CloneChildControls(PageControl source) {
			// The source must be a TabHeader, otherwise the cast throws. Menu items are cloned
			// through Clone, and tab headers through the copy constructor.
			var sourceTabHeader = (TabHeader)source;
			foreach (BaseMenuItem itemMenu in sourceTabHeader.Menu) {
				Menu.Add((BaseMenuItem)itemMenu.Clone());
			}
			foreach (TabHeader destItemMenu in sourceTabHeader.TabHeaders) {
				TabHeaders.Add(new TabHeader(destItemMenu));
			}
		}

		/// <summary>
		/// Reads the meta data.
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected override void ApplyMetaDataValue(Norlelia.Common.DataReader reader)
		{
			// The base class handles its own keys first. Names not listed in this switch are
			// ignored here.
			string value = string.Empty;
            base.ApplyMetaDataValue(reader);

			switch (reader.CurrentName)
			{
				case ShowMenuItemCaptionPropertyName:
				    ShowMenuItemCaption = reader.GetBoolValue();
					break;
				case AjaxEventsPropertyName:
					// ReadInto enters the nested object and ReadOut leaves it. They must stay
					// paired, or the reader is mispositioned for the next key.
					reader.ReadInto();
                    AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ActiveTabHeaderIndexPropertyName:
				    ActiveTabHeaderIndex = reader.GetIntValue();
					break;
				case AllowDraggingTabHeadersPropertyName:
				    AllowDraggingTabHeaders = reader.GetBoolValue();
					break;
				case TabHeadersUIdPropertyName:
				    TabHeaders.UId = reader.GetGuidValue();
					break;
				case MenusUIdPropertyName:
				    Menu.UId = reader.GetGuidValue();
					break;
				case TabHeaderUIdsPropertyName:
					// Only the UIds are collected here, and an empty nested object yields an empty
					// list. They are turned into controls in CompleteApplyingMetaDataValues, after
					// all values are applied.
					_tabHeadersUIds = new System.Collections.ObjectModel.Collection<Guid>();
					value = reader.ReadInto();
					while (!string.IsNullOrEmpty(value)) {
                        Guid tabHeaderUId = reader.GetGuidValue();
						_tabHeadersUIds.Add(tabHeaderUId);
						value = reader.Read();
					}
					reader.ReadOut();
					break;
				case TagPropertyName:
				    Tag = reader.GetStringValue();
					break;
				case MenuUIdsPropertyName:
					_menuUIds = new System.Collections.ObjectModel.Collection<Guid>();
					value = reader.ReadInto();
					while (!string.IsNullOrEmpty(value)) {
                        Guid menuItemUId = reader.GetGuidValue();
						_menuUIds.Add(menuItemUId);
						value = reader.Read();
					}
					reader.ReadOut();
					break;
				case ControlImagePropertyName:
					reader.ReadInto();
					Image.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Complete applying the metaData values.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// A missing or empty UId list keeps the current tab headers. Otherwise the collection
			// is rebuilt in saved order, and each Add raises AfterItemAdd. UIds that do not
			// resolve to a TabHeader are skipped.
			if (_tabHeadersUIds != null && _tabHeadersUIds.Count > 0) {
				TabHeaders.Clear();
				foreach (var tabHeaderUId in _tabHeadersUIds) {
					var tabHeader = FindPageControlByUId(tabHeaderUId) as TabHeader;
					if (tabHeader != null) {
						tabHeader.ParentSchema = ParentSchema;
						TabHeaders.Add(tabHeader);
					}
				}
			}
			// UIds that do not resolve to a BaseMenuItem are skipped, so the rebuilt menu can be
			// shorter than the saved list.
			if (_menuUIds != null && _menuUIds.Count > 0) {
				Menu.Clear();
				foreach (var menuItemUId in _menuUIds) {
					var menu = FindPageControlByUId(menuItemUId) as BaseMenuItem;
					if (menu != null) {
						Menu.Add(menu);
					}
				}
			}
		}

		/// <summary>
		/// Initializes LocalizableValues for current control clild controls.
		/// </summary>
		/// <param name="storage">Resource storage.</param>
		/// <param name="resourceManagerName">Resource manager name.</param>
		/// <param name="resourceGroupName">Resource group name.</param>
		/// <param name="resetCachedValue">Reset cached value.</param>
		protected override void InitializeLocalizableValues(Common.IResourceStorage storage, string resourceManagerName, string resourceGroupName, bool resetCachedValue) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			// The image's resource group is the parent group joined to this control's Name with a
			// dot. For example, "Page" and "Tab1" give "Page.Tab1".
			Image.InitializeLocalizableValues(storage, resourceManagerName, Common.StringUtilities.ConcatIfNotEmpty(new[] {resourceGroupName, Name,}, "."), resetCachedValue);
		}

		/// <summary>
		/// Method raised after Add item in menu collection.
		/// </summary>
		/// <param name="item">Item collection.</param>
		protected virtual void AfterMenuItemAdd(BaseMenuItem item) {
			// The Contains checks stop a control from becoming a child twice, for instance when it
			// was already added during loading.
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Method raised after Insert item in menu collection.
		/// </summary>
		/// <param name="position">Item position.</param>
		/// <param name="item">Item collection.</param>
		protected virtual void AfterMenuItemInsert(int position, BaseMenuItem item) {
			if (!Controls.Contains(item)) {
				// The menu position is used as the index for both Controls and LazyItems.
				Controls.AddAt(position, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(position, item);
			}
		}

		/// <summary>
		/// Method raised after Remove item from menu collection.
		/// </summary>
		/// <param name="item">Item collection.</param>
		protected virtual void AfterMenuItemRemove(BaseMenuItem item) {
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		/// <summary>
		/// Method raised after Add item in collection.
		/// </summary>
		/// <param name="item">Item collection.</param>
		protected virtual void AfterItemAdd(TabHeader item) {
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Method raised after Insert item in collection.
		/// </summary>
		/// <param name="position">Item position.</param>
		/// <param name="item">Item collection.</param>
		protected virtual void AfterItemInsert(int position, TabHeader item) {
			if (!Controls.Contains(item)) {
				Controls.AddAt(position, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(position, item);
			}
		}

		/// <summary>
		/// Method raised after Remove item from collection.
		/// </summary>
		/// <param name="item">Item collection.</param>
		protected virtual void AfterItemRemove(TabHeader item) {
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		#endregion

		#region Methods: public

		/// <summary>
		/// Serializes the config.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Each value is passed together with its default for the writer to compare against.
			writer.WriteValue("caption", Caption, _defaultCaption);
			writer.WriteValue("showMenuItemCaption", ShowMenuItemCaption, _defaultShowMenuItemCaption);
			writer.WriteValue("imageConfig", new ControlImageJsonConverter(), Image);
			writer.WriteValue("tabsConfig", new Utilities.Json.Converters.ItemCollectionJsonConverter(), TabHeaders);
			// The getter falls back to 0 when tabs exist, so that index is sent even when none was
			// stored.
			writer.WriteValue("activeTabHeaderIndex", ActiveTabHeaderIndex, _defaultActiveTabHeaderIndex);
			writer.WriteValue("allowDraggingTabHeaders", AllowDraggingTabHeaders, _defaultAllowDraggingTabHeaders);
			writer.WriteValue("menuConfig", new Utilities.Json.Converters.ItemCollectionJsonConverter(), Menu);
		}

		/// <summary>
		/// Creates a copy of original object.
		/// </summary>
		public override object Clone() {
			return new TabHeader (this);
		}

		/// <summary>
		/// Writes the meta data.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public override void WriteMetaData(Norlelia.Common.DataWriter writer)
		{
			base.WriteMetaData (writer);
			// Scalar settings are passed with their defaults, and the two collection UIds are
			// passed with Guid.Empty. Reading TabHeaders or Menu creates them with a new UId, so
			// those UIds are not Empty here.
			writer.WriteValue(ActiveTabHeaderIndexPropertyName, ActiveTabHeaderIndex, _defaultActiveTabHeaderIndex);
			writer.WriteValue(ShowMenuItemCaptionPropertyName, ShowMenuItemCaption, _defaultShowMenuItemCaption);
			writer.WriteValue(AllowDraggingTabHeadersPropertyName, AllowDraggingTabHeaders, _defaultAllowDraggingTabHeaders);
			writer.WriteValue(TabHeadersUIdPropertyName, TabHeaders.UId, Guid.Empty);
			writer.WriteValue(MenusUIdPropertyName, Menu.UId, Guid.Empty);
			// The image is always written as a nested object, even when it holds no settings.
			writer.WriteStartObject(ControlImagePropertyName);
			Image.WriteMetaData(writer);
			writer.WriteFinishObject();
			// Each child key is the constant plus a 1-based index: the first menu item is "DW81",
			// the tenth "DW810". ApplyMetaDataValue reads the entries back in order, so list order
			// is kept.
			writer.WriteStartObject(MenuUIdsPropertyName);
			int index = 1;
			foreach (BaseMenuItem menuItem in Menu) {
				writer.WriteValue(MenuUIdPropertyName + index.ToString(), menuItem.UId.ToString(), string.Empty);
				index++;
			}
			writer.WriteFinishObject();
			writer.WriteStartObject(TabHeaderUIdsPropertyName);
			index = 1;
			foreach (TabHeader tabHeader in TabHeaders) {
				writer.WriteValue(TabHeaderUIdPropertyName + index.ToString(), tabHeader.UId.ToString(), string.Empty);
				index++;
			}
			writer.WriteFinishObject();
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Returns values with local culture of all localizable properties.
		/// </summary>
		/// <param name="values">Collection for localizable values of all controls.</param>
		public override void GetLocalizableValues(System.Collections.Generic.ICollection<Common.LocalizableValue> values) {
			base.GetLocalizableValues(values);
			Image.GetLocalizableValues(values);
		}

		/// <summary>
		/// Reinitializes locallize values for the current control.
		/// </summary>
		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			Image.LoadLocalizableValues();
		}

		/// <summary>
		/// Add item in collection.
		/// </summary>
		/// <param name="pageControl">Added item.</param>
		public override void AddItem(PageControl pageControl) {
			// Anything that is not a BaseMenuItem is cast to TabHeader, so any other control type
			// throws InvalidCastException. InsertItem and RemoveItem follow the same rule.
			if (pageControl is BaseMenuItem) {
				Menu.Add((BaseMenuItem) pageControl);
			} else {
				TabHeaders.Add((TabHeader) pageControl);
			}
		}

		/// <summary>
		/// Adds item in collection at specified position.
		/// </summary>
		/// <param name="index">Specified position.</param>
		/// <param name="pageControl">Added item.</param>
		public override void InsertItem(int index, PageControl pageControl) {
			if (pageControl is BaseMenuItem) {
				Menu.Insert(index, (BaseMenuItem) pageControl);
			} else {
				TabHeaders.Insert(index, (TabHeader) pageControl);
			}
		}

		/// <summary>
		/// Deletes item from collection.
		/// </summary>
		/// <param name="pageControl">Deleted item.</param>
		public override void RemoveItem(PageControl pageControl) {
			if (pageControl is BaseMenuItem) {
				Menu.Remove((BaseMenuItem) pageControl);
			} else {
				TabHeaders.Remove((TabHeader)pageControl);
			}
		}

		/// <summary>
		/// Sets new image for control.
		/// </summary>
		/// <param name="controlImage">New image for control</param>
		public void SetImage(ControlImage controlImage) {
			// This only queues a client script that calls setImage with the image serialized to
			// JSON. The server-side Image property is left unchanged.
			ScriptManager.AddScript($"{ClientID}.setImage({Norlelia.Common.Json.Json.Serialize(controlImage, new ControlImageJsonConverter())});");
		}
		
		#endregion
	}

	#endregion

}
