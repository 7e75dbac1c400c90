/*
 * Server side of a client "menupanel" component whose menu items are kept in the Menu collection.
 * Properties are stored in view state and fall back to protected default fields when unset. Three
 * paths carry the state out: WriteInitialConfig builds the client config, and WriteMetaData writes
 * the schema metadata that ApplyMetaDataValue reads back. Items are stored in metadata only as
 * UIds, which CompleteApplyingMetaDataValues turns back into controls. Collection events keep the
 * panel's Controls and LazyItems lists in step with Menu, and the copy constructor, Clone and
 * CloneChildControls build independent copies.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Norlelia.Core;

	#endregion

	/// <summary>
	/// Компонент "Боковое меню".
	/// </summary>
	/// <remarks>
	/// Состоит из пунктов меню, которые могут быть как стандартные, с функциями обработки событий,
	/// так и пунктами меню, состоящими из других меню.
	/// </remarks>
	[PageDesigner(typeof(ToolButtonBaseControlPageDesigner))]
	[DesignModeClass(DefProperty = nameof(PageControl.Name), UsageType = DesignModeUsageType.Client)]
	[DesignModeProperty(Name = nameof(Menu), UsageType = DesignModeUsageType.Server,
		InnerProperty = true, MetaPropertyName = ItemsPropertyName)]
	[InstanceOf(ClassName = "Norlelia.MenuPanel")]
	[DesignModeProperty(
		Name = nameof(Caption),
		Group = "Appearance",
		Position = 2,
		UsageType = DesignModeUsageType.Server,
		ForeignPackageEditMode = ForeignPackageEditMode.Any)]
	[DesignModeProperty(
		Name = nameof(Height),
		UsageType = DesignModeUsageType.Client,
		Position = 3,
		DefValue = "300")]
	[DesignModeProperty(
		Name = nameof(Width),
		UsageType = DesignModeUsageType.Client,
		Position = 4,
		DefValue = "200")]
	[DesignModeProperty(
		Name = nameof(Margins),
		UsageType = DesignModeUsageType.Design,
		Position = 5)]
	[DesignModeProperty(
		Name = nameof(Enabled),
		UsageType = DesignModeUsageType.Design,
		Position = 6)]
	[DesignModeProperty(
		Name = "Hidden",
		UsageType = DesignModeUsageType.Design,
		Position = 7)]
	[DesignModeProperty(
		Name = nameof(CollapseMode),
		Group = "Behaviour",
		UsageType = DesignModeUsageType.Design,
		Position = 8,
		MetaPropertyName = CollapseModePropertyName,
		FormatType = DesignModePropertyScriptFormatType.Value,
		DefValue = MenuPanelCollapseMode.Multiple)]
	[DesignModeProperty(
		Name = nameof(AllowDraggingMenuItems),
		UsageType = DesignModeUsageType.Server,
		Position = 9,
		DefValue = false,
		MetaPropertyName = AllowDraggingMenuItemsPropertyName)]
	[DesignModeProperty(
		Name = nameof(Edges),
		Editor = "xtype=frameedit",
		Group = "Appearance",
		ClientScriptFormat = "{0}.setEdges({1});",
		FormatType = DesignModePropertyScriptFormatType.Property,
		UsageType = DesignModeUsageType.Client,
		Position = 2,
		MetaPropertyName = EdgesPropertyName)]
	[DesignModeProperty(
		Name = nameof(AjaxEvents),
		UsageType = DesignModeUsageType.Server,
		MetaPropertyName = AjaxEventsPropertyName)]
	public class MenuPanel : LayoutControl
	{
	#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса <see cref="MenuPanel"/>.
		/// </summary>
		public MenuPanel() {
			// These sizes match the DefValue of 300 for Height and 200 for Width in the class
			// attributes.
			_defaultWidth = new Unit(200, UnitType.Pixel);
			_defaultHeight = new Unit(300, UnitType.Pixel);
		}

		/// <summary>
		/// Создает экземпляр класса <see cref="MenuPanel"/>.
		/// </summary>
		/// <param name="source">Источник для копирования.</param>
		public MenuPanel(MenuPanel source) : base(source) {
			_defaultWidth = new Unit(200, UnitType.Pixel);
			_defaultHeight = new Unit(300, UnitType.Pixel);
			// Field initializers such as _defaultEdges have already run here, so only values that
			// differ from the defaults are copied into this instance's view state.
			if (source.Edges != _defaultEdges) {
				Edges = source.Edges;
			}
			if (source.CollapseMode != _defaultCollapseMode) {
				CollapseMode = source.CollapseMode;
			}
			// The field is checked rather than the property, because the getter would create an
			// empty events object on the source; the private setter then re-parents the copy to
			// this panel.
			if (source._ajaxEvents != null) {
				AjaxEvents = new MenuPanelAjaxEvents(source._ajaxEvents);
			}
		}
		#endregion

		#region Properties: Public

		public override string XTypeName => "menupanel";

		/// <summary>
		/// Сборник функций, предоставляющих пользователю серверные события, которые вызываются в результате действия, выполненого на вебстранице.
		/// </summary>
		/// <value>
		/// События, обработчики которых, выполняются сервером и в функции обработки событий добавлен вызов сервера.
		/// </value>
		/// <remarks>
		/// <para>
		/// Взаимосвязь между этими событиями и функциями их обработки - одна-ко-многим,
		/// когда с одним событием, например "OnMenuItemClick", могут быть связаны несколько функций.
		/// </para>
		/// </remarks>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ViewStateMember]
		public MenuPanelAjaxEvents AjaxEvents {
			get {
				// The events object is created on first read; if the panel already tracks view
				// state, the new object starts tracking too, so that later changes are recorded in
				// view state.
				if (_ajaxEvents == null) {
					_ajaxEvents = new MenuPanelAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						_ajaxEvents.TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// A copied events object still refers to its source's parent, so ParentControl and the
			// owners are reset to this panel before tracking starts.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					_ajaxEvents.TrackViewState();
				}
			}
		}

		[DefaultValue("")]
		public string Edges {
			get {
				// A null entry means the value was never set, so the default field is returned;
				// the same pattern backs CollapseMode, AllowDraggingMenuItems and DragDropGroup.
				var value = ViewState["Edges"];
				return value != null ? (string)value : _defaultEdges;
			}
			set {
				ViewState["Edges"] = value;
			}
		}

		/// <summary>
		/// Получает или задает описание действия при открытии-закрытии пунктов меню.
		/// </summary>
		[DefaultValue(MenuPanelCollapseMode.Multiple)]
		public MenuPanelCollapseMode CollapseMode {
			get {
				var value = ViewState["CollapseMode"];
				return value != null ? (MenuPanelCollapseMode)value : _defaultCollapseMode;
			}
			set {
				ViewState["CollapseMode"] = value;
			}
		}

		/// <summary>
		/// Получает коллекцию вложенных пунктов меню.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Свойство выделяет память под экземпляр объекта <see cref="MenuBaseCollection"/>.
		/// </para>
		/// </remarks>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public virtual MenuBaseCollection Menu
		{
			get
			{
				// The collection is built once, and only here are the handlers attached, so every
				// later Add, Insert or Remove on Menu reaches AfterItemAdd, AfterItemInsert or
				// AfterItemRemove.
				if (_menu == null)
				{
					_menu = new MenuBaseCollection();
					_menu.Owner = this;
					_menu.UId = Guid.NewGuid();
					// Format "N" gives 32 hex digits with no hyphens, so the ID is "c" followed by
					// those 32 characters.
					_menu.ID = "c" + _menu.UId.ToString("N");
					_menu.AfterItemAdd += AfterItemAdd;
					_menu.AfterItemInsert += AfterItemInsert;
					_menu.AfterItemRemove += AfterItemRemove;
					// This replaces the true set by the collection's own constructor with the
					// panel's current SingleItemMode value.
					_menu.SingleItemMode = SingleItemMode;
				}
				return _menu;
			}
		}

		[DefaultValue(false)]
		public bool AllowDraggingMenuItems {
			get {
				var value = ViewState["AllowDraggingMenuItems"];
				return value != null ? (bool)value : _defaultAllowDraggingMenuItems;
			}
			set {
				ViewState["AllowDraggingMenuItems"] = value;
			}
		}

		[DefaultValue("")]
		public string DragDropGroup {
			get {
				var value = ViewState["DragDropGroup"];
				return value != null ? (string)value : _defaultDragDropGroup;
			}
			set {
				ViewState["DragDropGroup"] = value;
			}
		}
		#endregion

		#region MetaConstants: Private

		// These names label the values in WriteMetaData and are matched again in
		// ApplyMetaDataValue, so a value written under one name is only read back under the same
		// name.
		private const string ItemsPropertyName = "FD1";

		private const string ItemUIdPropertyName = "FD2";

		private const string EdgesPropertyName = "FD3";

		private const string CollapseModePropertyName = "FD4";

		private const string AllowDraggingMenuItemsPropertyName = "FD5";

		private const string AjaxEventsPropertyName = "FD6";

		#endregion

		#region Fields: Private

		// Holds the item UIds read from metadata until CompleteApplyingMetaDataValues resolves
		// them to controls.
		private Collection<Guid> _itemsUIds;
		// The defaults are protected fields, so a derived class can change them; the getters, the
		// copy constructor and both writers compare against them.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultAllowDraggingMenuItems;

		private MenuPanelAjaxEvents _ajaxEvents;
		private MenuBaseCollection _menu;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultEdges = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected MenuPanelCollapseMode _defaultCollapseMode = MenuPanelCollapseMode.Multiple;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultDragDropGroup = string.Empty;

		#endregion

		#region Methods: Protected

		// The base reads its own values first; the switch handles only this class's names and
		// ignores any other.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case EdgesPropertyName:
					Edges = reader.GetStringValue();
					break;
				case CollapseModePropertyName:
					CollapseMode = reader.GetValue<MenuPanelCollapseMode>();
					break;
				case AllowDraggingMenuItemsPropertyName:
					AllowDraggingMenuItems = reader.GetBoolValue();
					break;
				// Only UIds are collected here; the items are looked up later in
				// CompleteApplyingMetaDataValues.
				case ItemsPropertyName:
					reader.ReadInto();
					_itemsUIds = new Collection<Guid>();
					while (reader.ReadNextCollectionItem()) {
						// Each entry is an object whose first value is the UId; Read and ReadOut
						// then leave that object before the next entry.
						reader.ReadInto();
						Guid itemUId;
						itemUId = reader.GetGuidValue();
						_itemsUIds.Add(itemUId);
						reader.Read();
						reader.ReadOut();
					}
					reader.ReadOut();
					break;
				// The events object is read in place between ReadInto and ReadOut, which creates
				// it through the getter if needed.
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// If no UIds were read, Menu stays as it is; otherwise it is rebuilt in the stored
			// order.
			if (_itemsUIds != null && _itemsUIds.Count > 0) {
				Menu.Clear();
				foreach (Guid itemUId in _itemsUIds) {
					// A UId not found as a BaseMenuItem yields null, which is skipped.
					var menuItem = FindPageControlByUId(itemUId) as BaseMenuItem;
					if (menuItem != null) {
						Menu.Add(menuItem);
					}
				}
			}
		}

		// Each item is cloned and added through Menu, so AfterItemAdd puts the copy into this
		// panel's Controls and LazyItems.
		protected override void CloneChildControls(PageControl source) {
			foreach (BaseMenuItem menuItem in ((MenuPanel)source).Menu) {
				Menu.Add((BaseMenuItem)menuItem.Clone());
			}
		}

		// A menu item taken out of Controls is also removed from Menu, which in turn lets
		// AfterItemRemove drop it from LazyItems.
		protected override void RemovedControl(Control control)
		{
			base.RemovedControl(control);
			var menuItem = control as BaseMenuItem;
			if (menuItem != null)
			{
				Menu.Remove(menuItem);
			}
		}

		/// <summary>
		/// Действие после добавления наследника PageControl.
		/// </summary>
		/// <param name="item">Элемент, записываемый в коллекцию.</param>
		protected virtual void AfterItemAdd(BaseMenuItem item)
		{
			// The Contains checks avoid adding an item twice, for example when it is already a
			// child control.
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Действие после вставки наследника PageControl.
		/// </summary>
		/// <param name="index">Индекс вставки в коллекцию.</param>
		/// <param name="item">Элемент, записываемый в коллекцию.</param>
		protected virtual void AfterItemInsert(int index, BaseMenuItem item)
		{
			// The same index is used for both Controls and LazyItems.
			if (!Controls.Contains(item)) {
				Controls.AddAt(index, item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(index, item);
			}
		}

		/// <summary>
		/// Действие после удаления наследника PageControl.
		/// </summary>
		/// <param name="item">Элемент, удаляемый из коллекции.</param>
		protected virtual void AfterItemRemove(BaseMenuItem item)
		{
			// Only LazyItems is updated here; Controls is left as it is.
			if (LazyItems.Contains(item)) {
				LazyItems.Remove(item);
			}
		}

		#endregion

		#region Methods: Public

		// Each value is passed along with its default; the menu items are serialized with
		// ItemCollectionJsonConverter under "menuConfig".
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("edges", Edges, _defaultEdges);
			// The enum is written as lower-case text, so Multiple becomes "multiple".
			writer.WriteValueToLower("collapseMode", CollapseMode, _defaultCollapseMode);
			writer.WriteValue("menuConfig", new ItemCollectionJsonConverter(), Menu);
			writer.WriteValue("allowDraggingMenuItems", AllowDraggingMenuItems, _defaultAllowDraggingMenuItems);
			writer.WriteValue("ddGroup", DragDropGroup, _defaultDragDropGroup);
		}

		public override object Clone() {
			return new MenuPanel(this);
		}

		// The field is checked so that an empty or never-built collection writes no items and is
		// not created just to be written.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(EdgesPropertyName, Edges, _defaultEdges);
			writer.WriteValue(CollapseModePropertyName, CollapseMode, _defaultCollapseMode);
			writer.WriteValue(AllowDraggingMenuItemsPropertyName, AllowDraggingMenuItems, _defaultAllowDraggingMenuItems);
			if (_menu != null && _menu.Count > 0) {
				writer.WriteStartCollection(ItemsPropertyName);
				foreach (BaseMenuItem menuItem in Menu) {
					writer.WriteStartObject();
					// Only each item's UId is stored, with Guid.Empty as its default, which
					// matches what ApplyMetaDataValue reads back.
					writer.WriteValue(ItemUIdPropertyName, menuItem.UId, Guid.Empty);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
			// The events go into a nested object under their own name, the shape
			// ApplyMetaDataValue expects for that name.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		// Any control that is not a BaseMenuItem makes the cast throw; going through Menu fires
		// the collection events that attach the item.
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
		/// Устанавливает пользовательскую функцию, выполняемую перед загрузкой данных в панель меню с сервера.
		/// </summary>
		/// <param name="handler">
		/// Функция, выполняемая перед загрузкой данных в панель меню с сервера.
		/// </param>
		public void SetFilter(string handler) {
			// The handler is put into the script as raw text, not serialized, so it must already
			// be a JavaScript expression.
			ScriptManager.AddScript("{0}.setFilter({1});", ClientID, handler);
		}


		/// <summary>
		/// Удаляет пользовательскую функцию, выполняемую перед загрузкой данных в панель меню с сервера.
		/// </summary>
		/// <param name="handler">
		/// Функция, выполняемая перед загрузкой данных в панель меню с сервера.
		/// </param>
		public void RemoveFilter(string handler) {
			// Queues a client call to removeFilter with no arguments.
			ScriptManager.AddScript("{0}.removeFilter();", ClientID);
		}

		#endregion
	}
}
