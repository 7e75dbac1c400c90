/*
 * Represents one tab inside a tab panel. Its settings live in view state and fall back to
 * protected default fields when unset. The same settings are output three ways: as client
 * configuration in WriteInitialConfig, as metadata under short keys in WriteMetaData, and read
 * back in ApplyMetaDataValue. Menu items are kept in a lazily created menu collection whose add,
 * insert and remove events mirror them into Controls and LazyItems. AddItem, InsertItem,
 * RemoveItem and CloneChildControls route a BaseMenuItem to that menu, other components to Items,
 * and anything else to Controls. Menu item UIds read from metadata are resolved into the menu only
 * in CompleteApplyingMetaDataValues.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Namespace: System

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: Tab

	/// <summary>
	/// The tab control must be DisplayTargetMember = "Items". Using in FormEditTabs  ContainerList.js s.PageDesigner.newItemsDesigner("Norlelia.UI.WebControls.Controls.Tab");
	/// </summary>
	[PageDesigner(typeof(TabControlDesigner))]
	[InstanceOf(ClassName = "Norlelia.Tab")]
	[DesignModeClass(UsageType = DesignModeUsageType.ServerClientSchemaCode)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.ServerClientSchemaCode,
		Group = "Appearance", DefValue = "", ForeignPackageEditMode = ForeignPackageEditMode.ReadOnly)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.ServerClientSchemaCode, Editor = "xtype=controlimageedit;dataProvider=controlimagedataprovider",
		ValuesProvider = "ControlImageProvider", Position = 5, Group = "Appearance",
		FormatType = DesignModePropertyScriptFormatType.ServerScriptCode, ClientScriptFormat = "{0}.setImage({1});")]
	[DesignModeProperty(Name = "Edges", UsageType = DesignModeUsageType.Server,
		Group = "Appearance", Position = 6)]
	[DesignModeProperty(Name = "ShowMenuItemCaption", MetaPropertyName = Tab.ShowMenuItemCaptionPropertyName,
		FormatType = DesignModePropertyScriptFormatType.ServerScriptCode,
		DefValue = false, UsageType = DesignModeUsageType.Client,
		Group = "Appearance", Position = 7)]
	[DesignModeProperty(Name = "IsImportant", UsageType = DesignModeUsageType.ServerClientSchemaCode,
		FormatType = DesignModePropertyScriptFormatType.ServerClientScriptCode, MetaPropertyName = Tab.IsImportantPropertyName,
		ClientScriptFormat = "{0}.setImportant({1});", DefValue = false, Group = "Appearance", Position = 8)]
	[DesignModeProperty(Name = "CollapseMode", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Collapsed", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = "AllowDraggingOutside", DefValue = false, UsageType = DesignModeUsageType.Server,
		MetaPropertyName = Tab.AllowDraggingOutsidePropertyName)]
	[DesignModeProperty(Name = "Enabled", Group = "Behaviour", FormatType = DesignModePropertyScriptFormatType.ServerScriptCode,
		UsageType = DesignModeUsageType.ServerClientSchemaCode, DefValue = true)]
	[DesignModeProperty(Name = "Hidden", Group = "Behaviour", UsageType = DesignModeUsageType.ServerClientSchemaCode,
		DefValue = false, FormatType = DesignModePropertyScriptFormatType.ServerScriptCode)]
	[DesignModeProperty(Name = "Closeable", UsageType = DesignModeUsageType.Server, MetaPropertyName = Tab.CloseablePropertyName,
		Group = "Behaviour", DefValue = false)]
	[DesignModeProperty(Name = "CloseAction", UsageType = DesignModeUsageType.Server, DefValue = CloseAction.Close,
		MetaPropertyName = Tab.CloseActionPropertyName)]
	[DesignModeProperty(Name = "Draggable", Group = "Behaviour", UsageType = DesignModeUsageType.Server, DefValue = false)]
	[DesignModeProperty(Name = "HasSplitter", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "SplitterSize", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Margins", UsageType = DesignModeUsageType.Server, Group = "Layout")]
	[DesignModeProperty(Name = "Collapsible", UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Server, MetaPropertyName = Tab.AjaxEventsPropertyName)]
	[DesignModeProperty(Name = "Menu", InnerProperty = true, AlwaysVisibleInnerProperty = true, UsageType = DesignModeUsageType.Server,
		MetaPropertyName = Tab.MenusPropertyName)]
	[ToolboxItem(false)]
	public class Tab : ContentPanel
	{
		// Keys for metadata written by WriteMetaData and read by ApplyMetaDataValue; several also
		// serve as MetaPropertyName in the class attributes. Under MenusPropertyName,
		// MenuUIdPropertyName plus a 1-based counter names each menu item entry, giving CE101,
		// CE102 and so on.
		private const string IsImportantPropertyName = "CE1";
		private const string AllowDraggingOutsidePropertyName = "CE2";
		private const string CloseablePropertyName = "CE5";
		private const string CloseActionPropertyName = "CE6";
		private const string AjaxEventsPropertyName = "CE7";
		private const string ControlImagePropertyName = "CE8";
		private const string MenusPropertyName = "CE9";
		private const string MenuUIdPropertyName = "CE10";
		private const string ShowMenuItemCaptionPropertyName = "CE11";

		// Fallback values for the view-state flags below. This class never assigns them, so they
		// keep the type default unless a derived class sets them. Getters return them when view
		// state has no entry, and both writers pass them as the default for comparison.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsImportant;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultAllowDraggingOutside;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultShowMenuItemCaption;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultCloseable;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected CloseAction _defaultCloseAction;

		// Menu item UIds in the order read from metadata; null until ApplyMetaDataValue meets
		// MenusPropertyName, and used by CompleteApplyingMetaDataValues.
		private Collection<Guid> _menuUIds;
		// Backing field for Menu, created on first access to the property.
		private MenuBaseCollection _menu;
		// Backing field for AjaxEvents; created on first access or copied by the copy constructor.
		private TabAjaxEvents _ajaxEvents;

		#region Constructors: Public

		public Tab()
		{ }

		public Tab(string caption)
		{ Caption = caption;}

		public Tab(string id, string caption)
		{
			ID = id;
			Caption = caption;
		}

		// Sets ID and Caption through the two-argument constructor, then the HTML body.
		public Tab(string id, string caption, string html) : this(id, caption)
		{
			Html = html;
		}

		// Copy constructor used by Clone. A flag is copied only when it differs from this
		// instance's default, so default values leave no view-state entry and reads keep falling
		// back to the default fields. Image is copied through the ControlImage copy constructor,
		// so the copy has its own image object.
		public Tab(Tab source)
			: base(source)
		{
			AllowAddBody = source.AllowAddBody;
			Image = new ControlImage(source.Image);
			if (source.IsImportant != _defaultIsImportant) {
				IsImportant = source.IsImportant;
			}
			if (source.AllowDraggingOutside != _defaultAllowDraggingOutside) {
				AllowDraggingOutside = source.AllowDraggingOutside;
			}
			if (source.ShowMenuItemCaption != _defaultShowMenuItemCaption) {
				ShowMenuItemCaption = source.ShowMenuItemCaption;
			}
			if (source.Closeable != _defaultCloseable) {
				Closeable = source.Closeable;
			}
			if (source.CloseAction != _defaultCloseAction) {
				CloseAction = source.CloseAction;
			}
			// Ajax events are copied only if the source had created them, and the copy is re-owned
			// by this tab; otherwise the AjaxEvents getter creates fresh ones on demand.
			if (source._ajaxEvents != null) {
				_ajaxEvents = new TabAjaxEvents(source._ajaxEvents);
				_ajaxEvents.InitOwners(this);
			}
		}

		#endregion

		#region Properties: Internal

		// Deferred only for a visible tab inside a TabPanel that has both AutoPostBack and
		// DeferredRender set and whose ID differs from the active tab's. For example, with
		// ActiveTabIndex 0 and this tab at Tabs[1], the body is hidden and true is returned.
		// Reading the property also sets BodyContainer.Visible as a side effect.
		internal override bool IsDeferredRender {
			get {
				if (Visible && ParentComponent is TabPanel) {
					TabPanel parent = (TabPanel)ParentComponent;
					if (parent.AutoPostBack && parent.DeferredRender && parent.Tabs[parent.ActiveTabIndex].ID != ID) {
						BodyContainer.Visible = false;
						return true;
					}
					else {
						BodyContainer.Visible = true;
					}
				}
				return false;
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName
		{
			get {
				return "tab";
			}
		}

		[Browsable(false)]
		public override string RenderTo
		{
			get {
				return _defaultRenderTo;
			}
		}

		[Description("True to visible tab (defaults to false).")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public override bool Visible {
			get {
				var val = ViewState["IsVisible"];
				return val == null || (bool)val;
			}
			set {
				ViewState["IsVisible"] = value;
			}
		}

		/// <summary>
		/// Свойство Edges не поддерживается на вкладке
		/// </summary>
		[Browsable(false)]
		public override string Edges
		{
			get {
				return _defaultEdges;
			}
		}

		/// <summary>
		/// Свойство HasSplitter не поддерживается на вкладке
		/// </summary>
		[Browsable(false)]
		public override bool HasSplitter
		{
			get {
				return _defaultHasSplitter;
			}
		}

		/// <summary>
		/// Свойство Margins не поддерживается на вкладке
		/// </summary>
		[Browsable(false)]
		public override string Margins
		{
			get {
				return _defaultMargins;
			}
		}

		/// <summary>
		/// Свойство Collapsible не поддерживается на вкладке
		/// </summary>
		[Browsable(false)]
		public override bool Collapsible
		{
			get {
				return _defaultCollapsible;
			}
		}

		/// <summary>
		/// Свойство Collapsed не поддерживается на вкладке
		/// </summary>
		[Browsable(false)]
		public override bool Collapsed
		{
			get {
				return _defaultCollapsed;
			}
		}

		/// <summary>
		/// The text to display on the tab.
		/// </summary>
		[Browsable(true)]
		public override LocalizableString Caption
		{
			get { return base.Caption; }
			set { base.Caption = value; }
		}

		// On first read an empty ControlImage is stored in view state, so the getter returns null
		// only after null has been set explicitly.
		[AjaxEventUpdate(MethodName = "SetImage")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ControlImageConverter))]
		public ControlImage Image {
			get {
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
		///  True to highlight important (defaults to false).
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is important; otherwise, <c>false</c>.
		/// </value>
		[Description("True to highlight important (defaults to false).")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public virtual bool IsImportant {
			get {
				var val = ViewState["IsImportant"];
				return val == null ? _defaultIsImportant : (bool)val;
			}
			set {
				ViewState["IsImportant"] = value;
			}
		}

		/// <summary>
		/// True to display the &#39;close&#39; button and allow the user to close the tab, false to
		/// hide the button and disallow closing the tab (default to false)
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Description("True to display the 'close' button and allow the user to close the tab, false to hide the button and disallow closing the tab (default to false).")]
		public virtual bool Closeable {
			get {
				var val = ViewState["Closeable"];
				return val == null ? _defaultCloseable : (bool)val;
			}
			set {
				ViewState["Closeable"] = value;
			}
		}

		/// <summary>
		/// The action to take when the close button is clicked. The default action is &#39;close&#39; which will
		/// actually remove the tab from the DOM and destroy it. The other valid option is &#39;hide&#39; which will simply
		/// hide the tab by setting visibility to hidden and applying negative offsets, keeping the tab available to be
		/// redisplayed via the show method
		/// </summary>
		[DefaultValue(CloseAction.Close)]
		[Description("The action to take when the close button is clicked. The default action is 'close' which will actually remove the tab from the DOM and destroy it. The other valid option is 'hide' which will simply hide the tab by setting visibility to hidden and applying negative offsets, keeping the tab available to be redisplayed via the show method.")]
		public virtual CloseAction CloseAction {
			get {
				var val = ViewState["CloseAction"];
				return val == null ? _defaultCloseAction : (CloseAction)val;
			}
			set {
				ViewState["CloseAction"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the group.
		/// </summary>
		/// <value>
		/// The name of the group.
		/// </value>
		[DefaultValue("default")]
		public string GroupName {
			// A null entry reads as "default", so assigning null restores the default group.
			get {
				return (string)ViewState["GroupName"] ?? "default";
			}
			set {
				ViewState["GroupName"] = value;
			}
		}

		/// <summary>
		/// True to allow dragging tab outside current tab panel (defaults to false).
		/// </summary>
		/// <value>
		/// <c>true</c> if [allow dragging outside]; otherwise, <c>false</c>.
		/// </value>
		[Description("True to allow dragging tab outside current tab panel (defaults to false).")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public virtual bool AllowDraggingOutside {
			get {
				var val = ViewState["AllowDraggingOutside"];
				return val == null ? _defaultAllowDraggingOutside : (bool)val;
			}
			set {
				ViewState["AllowDraggingOutside"] = value;
			}
		}

		/// <summary>
		///  True to use menu item text as subcaption (defaults to false).
		/// </summary>
		/// <value>
		/// <c>true</c> if [show menu item caption]; otherwise, <c>false</c>.
		/// </value>
		[Description("True to use menu item text as subcaption (defaults to false).")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public virtual bool ShowMenuItemCaption {
			get {
				var val = ViewState["ShowMenuItemCaption"];
				return val == null ? _defaultShowMenuItemCaption : (bool)val;
			}
			set {
				ViewState["ShowMenuItemCaption"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the menu of tab.
		/// </summary>
		/// <value>
		/// The menu of tab.
		/// </value>
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		public virtual MenuBaseCollection Menu {
			get {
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
		/// Gets the server-side Ajax event handlers.
		/// </summary>
		/// <value>The server-side Ajax event handlers.</value>
		[Description("Server-side Ajax EventHandlers")]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public TabAjaxEvents AjaxEvents {
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new TabAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
		}

		#endregion

		#region Methods: Protected

		// Assumes the source is a Container. BaseMenuItem is tested before Component so that menu
		// items reach Menu and not Items. Any other child is cast to Control and added to
		// Controls.
		protected override void CloneChildControls(PageControl source)
		{
			foreach (PageControl childControl in ((Container)source).Controls)
			{
				if (childControl is BaseMenuItem)  {
					Menu.Add((BaseMenuItem)childControl.Clone());
				}  else if (childControl is Component)  {
					Items.Add((Component)childControl.Clone());
				}
				else {
					Controls.Add((Control)childControl.Clone());
				}
			}
		}

		// Outside design mode the body gets the "x-hide-display" class. The tab itself is given
		// "x-hidden" before base rendering, so both classes appear in the rendered markup.
		protected override void Render(HtmlTextWriter writer)
		{
			if (BodyContainer != null && !DesignMode) {
				BodyContainer.Attributes.Add("class", "x-hide-display");
			}
			CssClass = "x-hidden";
			base.Render(writer);
		}

		// Base values are applied first; names not listed here are left to the base. Nested
		// objects are entered with ReadInto and left with ReadOut.
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case IsImportantPropertyName:
					IsImportant = reader.GetBoolValue();
					break;
				case AllowDraggingOutsidePropertyName:
					AllowDraggingOutside = reader.GetBoolValue();
					break;
				case ShowMenuItemCaptionPropertyName:
					ShowMenuItemCaption = reader.GetBoolValue();
					break;
				case CloseablePropertyName:
					Closeable = reader.GetBoolValue();
					break;
				case CloseActionPropertyName:
					CloseAction = reader.GetEnumValue<CloseAction>();
					break;
				// Accessing Menu creates the collection if needed. Only the UId changes, not the
				// menu ID.
				case MenuUIdPropertyName:
					Menu.UId = reader.GetGuidValue();
					break;
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ControlImagePropertyName:
					reader.ReadInto();
					Image.ReadMetaData(reader);
					reader.ReadOut();
					break;
				// ReadInto returns the first child name. The loop reads a Guid per child until
				// Read returns null or empty. Child names are ignored, so order alone matters: CE9
				// {CE101: g1, CE102: g2} yields [g1, g2].
				case MenusPropertyName:
					string currentName = reader.ReadInto();
					_menuUIds = new Collection<Guid>();
					while (!string.IsNullOrEmpty(currentName)) {
						Guid nodeValue = reader.GetGuidValue();
						_menuUIds.Add(nodeValue);
						currentName = reader.Read();
					}
					reader.ReadOut();
					break;
			}
		}

		// AllowAddBody is cleared before the base call, so the base completion runs with it false.
		// The menu is rebuilt only when UIds were read. It is then cleared and refilled in the
		// stored order with page controls found by UId. Any UId that does not resolve to a
		// BaseMenuItem is skipped.
		protected override void CompleteApplyingMetaDataValues()
		{
			AllowAddBody = false;
			base.CompleteApplyingMetaDataValues();
			if (_menuUIds != null && _menuUIds.Count > 0) {
				Menu.Clear();
				foreach (Guid uidTag in _menuUIds) {
					var item = FindPageControlByUId(uidTag) as BaseMenuItem;
					if (item != null) {
						Menu.Add(item);
					}
				}
			}
		}

		protected override void AfterItemAdd(Component item)
		{
			base.AfterItemAdd(item);
		}

		protected override void AfterItemInsert(int index, Component item)
		{
			base.AfterItemInsert(index, item);
		}

		// Image resources use a group made by joining the tab's group and Name with a dot, for
		// example "Group" and "Tab1" give "Group.Tab1".
		protected override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName, bool resetCachedValue)
		{
			base.InitializeLocalizableValues(
				storage, resourceManagerName, resourceGroupName, resetCachedValue);
			string image = StringUtilities.ConcatIfNotEmpty(
				new string[] { resourceGroupName, Name }, ".");
			Image.InitializeLocalizableValues(
				storage, resourceManagerName, image, resetCachedValue);
		}

		// Mirrors a menu insertion into Controls and LazyItems, reusing the menu index unchanged
		// in both. Items already present are not added again.
		protected virtual void AfterMenuItemInsert(int index, BaseMenuItem item)
		{
			if (!Controls.Contains(item)) {
				Controls.AddAt(index, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(index, item);
			}
		}

		// Same as the insert handler but appends; the Contains checks keep an item from appearing
		// twice.
		protected virtual void AfterMenuItemAdd(BaseMenuItem item)
		{
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		// Removes the item from LazyItems only; it stays in Controls.
		protected virtual void AfterMenuItemRemove(BaseMenuItem item)
		{
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		#endregion

		#region Methods: Public

		// Each value is written with the default it is compared against, and these defaults match
		// the getter fallbacks. CloseAction goes through WriteValueToLower. Reading Menu here
		// creates the collection if it does not exist yet.
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("visible", Visible, true);
			writer.WriteValue("imageConfig", new ControlImageJsonConverter(), Image, null);
			writer.WriteValue("isImportant", IsImportant, _defaultIsImportant);
			writer.WriteValue("closeable", Closeable, _defaultCloseable);
			writer.WriteValueToLower("closeAction", CloseAction, _defaultCloseAction);
			writer.WriteValue("groupName", GroupName, "default");
			writer.WriteValue("allowDraggingOutside", AllowDraggingOutside, _defaultAllowDraggingOutside);
			writer.WriteValue("showMenuItemCaption", ShowMenuItemCaption, _defaultShowMenuItemCaption);

			writer.WriteValue("menuConfig", new ItemCollectionJsonConverter(), Menu, null);
		}

		// Copies through the copy constructor.
		public override object Clone()
		{
			return new Tab(this);
		}

		public override void GetLocalizableValues(ICollection<LocalizableValue> values)
		{
			base.GetLocalizableValues(values);
			Image.GetLocalizableValues(values);
		}

		public override void LoadLocalizableValues()
		{
			base.LoadLocalizableValues();
			Image.LoadLocalizableValues();
		}

		// Uses the same keys that ApplyMetaDataValue reads. Image is always written as a nested
		// object. AjaxEvents is read through its getter, so it is created if absent and always
		// written. Menu item UIds are written under CE10 plus a 1-based counter (CE101, CE102,
		// ...); the reader relies only on their order.
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(IsImportantPropertyName, IsImportant, _defaultIsImportant);
			writer.WriteValue(MenuUIdPropertyName, Menu.UId, Guid.Empty);
			writer.WriteValue(AllowDraggingOutsidePropertyName, AllowDraggingOutside, _defaultAllowDraggingOutside);
			writer.WriteValue(ShowMenuItemCaptionPropertyName, ShowMenuItemCaption, _defaultShowMenuItemCaption);
			writer.WriteValue(CloseablePropertyName, Closeable, _defaultCloseable);
			writer.WriteValue(CloseActionPropertyName, CloseAction, _defaultCloseAction);
			writer.WriteStartObject(ControlImagePropertyName);
			Image.WriteMetaData(writer);
			writer.WriteFinishObject();
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			writer.WriteStartObject(MenusPropertyName);
			var i = 1;
			foreach (var menuItem in Menu) {
				writer.WriteValue(MenuUIdPropertyName + i, menuItem.UId.ToString(), string.Empty);
				i++;
			}
			writer.WriteFinishObject();
		}

		// BaseMenuItem is checked inside the Component branch, so menu items go to Menu, other
		// components to Items, and non-components to Controls.
		public override void AddItem(PageControl pageControl)
		{
			if (pageControl is Component) {
				if (pageControl is BaseMenuItem) {
					Menu.Add((BaseMenuItem)pageControl);
				}
				else {
					Items.Add((Component)pageControl);
				}
			}
			else {
				Controls.Add(pageControl);
			}
		}

		// Same routing as AddItem; the index is passed unchanged to whichever collection is
		// chosen.
		public override void InsertItem(int index, PageControl pageControl)
		{
			if (pageControl is Component) {
				if (pageControl is BaseMenuItem) {
					Menu.Insert(index, (BaseMenuItem)pageControl);
				} else {
					Items.Insert(index, (Component)pageControl);
				}
			}else {
				Controls.AddAt(index, pageControl);
			}
		}

		// Only components are removed; a non-component page control is left in Controls.
		public override void RemoveItem(PageControl pageControl)
		{
			if (pageControl is Component) {
				if (pageControl is BaseMenuItem) {
					Menu.Remove((BaseMenuItem)pageControl);
				}
				else {
					Items.Remove((Component)pageControl);
				}
			}
		}

		// Queues the client call "<ClientID>.setImage(<json>);" with the image serialized by
		// ControlImageJsonConverter. It does not change the Image property.
		public void SetImage(ControlImage controlImage)
		{
			ScriptManager.AddScript(string.Format("{0}.setImage({1});",
				ClientID,
				Json.Serialize(controlImage, new ControlImageJsonConverter())
			));
		}
		#endregion
	}

	#endregion
}
