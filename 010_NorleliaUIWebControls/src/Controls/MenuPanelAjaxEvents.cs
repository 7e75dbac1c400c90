/*
 * Ajax event holder for MenuPanel with two events, MenuItemClick and Click, each created the first
 * time it is read. WriteInitialConfig sends an event to the client config only when it is not in
 * its default state. Of the two, only Click is written to and read from metadata here, and
 * CompleteApplyingMetaDataValues re-links it to this holder after reading.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.Common;

	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.Core;

	#endregion

	/// <summary>
	/// Представляет асинхронные механизмы обработки событий компонента <see cref="MenuPanel"/>.
	/// </summary>
	[DesignModeEvent(Name = "Click", Group = "Action", UsageType = DesignModeUsageType.Server, Position = 1,
		MetaPropertyName = ClickPropertyName)]
	public class MenuPanelAjaxEvents : ComponentBaseAjaxEvents
	{
		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса <see cref="MenuPanelAjaxEvents"/>.
		/// </summary>
		/// <param name="parentControl">Родительский элемент управления.</param>
		public MenuPanelAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// Создает экземпляр класса <see cref="MenuPanelAjaxEvents"/>.
		/// </summary>
		/// <param name="source">Источник для копирования.</param>
		public MenuPanelAjaxEvents(MenuPanelAjaxEvents source) : base(source) {
			// The fields are checked so that events the source never created are not created on
			// the copy; each copy is re-parented to this holder.
			if (source._menuItemClick != null) {
				_menuItemClick = new ComponentAjaxEvent(source.MenuItemClick);
				_menuItemClick.ParentAjaxEvents = this;
			}
			if (source._click != null) {
				_click = new PageComponentConfirmableAjaxEvent(source.Click);
				_click.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public

		#region Event: MenuItemClick

		/// <summary>
		/// Асинхронный обработчик события "click" выбранного пункта меню.
		/// Уровень доступа на клиенте - public.
		/// Список аргументов:
		/// menuItem - объект выбранного пункта меню;
		/// e - объект события;
		/// itemId - идентификатор пункта меню;
		/// itemIndex - индекс пункта меню;
		/// tag - параметр Tag пункта меню.
		/// </summary>
		[NotifyParentProperty(true)]
		[ListenerArgument(0, "menuItem", typeof(object))]
		[ListenerArgument(1, "e", typeof(MenuPanel), "Ext.EventObject")]
		[ListenerArgument(2, "itemId", typeof(string))]
		[ListenerArgument(3, "itemIndex", typeof(int))]
		[ListenerArgument(4, "tag", typeof(string))]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent MenuItemClick {
			get {
				if (_menuItemClick == null) {
					// The three extra parameters share their names with listener arguments 2 to 4,
					// so itemId, itemIndex and tag are sent along with the server call.
					_menuItemClick = new ComponentAjaxEvent(this);
					_menuItemClick.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("itemIndex", "itemIndex", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				return _menuItemClick;
			}
		}

		#endregion

		/// <summary>
		/// Serializable event for click on MenuItemBase.
		/// Event External access = public.
		/// Arguments list:
		/// el - объект Ext.Button,
		/// e - событие.
		/// </summary>
		[NotifyParentProperty(true)]
		[ListenerArgument(0, "el", typeof(Button), "this")]
		[ListenerArgument(1, "e", typeof(object), "The click event")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual PageComponentConfirmableAjaxEvent Click {
			get {
				if (_click == null) {
					_click = new PageComponentConfirmableAjaxEvent(this);
				}
				return _click;
			}
		}
		#endregion

		/// <summary>
		/// Stays null until MenuItemClick is first read, which the copy constructor relies on.
		/// </summary>
		private ComponentAjaxEvent _menuItemClick;

		private PageComponentConfirmableAjaxEvent _click;

		/// <summary>
		/// The metadata name under which the Click event is read and written.
		/// </summary>
		private const string ClickPropertyName = "FF1";

		#region Methods: Protected

		/// <summary>
		/// Click is read in place between ReadInto and ReadOut; any other name is left to the base.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ClickPropertyName:
					reader.ReadInto();
					Click.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			// Reading metadata can leave Click without a link to this holder, so the link is set
			// again once all values have been applied.
			if (_click != null) {
				_click.ParentAjaxEvents = this;
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// The argument names are added in the same order as the ListenerArgument positions, then
		/// each event is written under its lower-case client name with ConfigOwner as owner.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!MenuItemClick.IsDefault) {
				MenuItemClick.ArgumentList.AddRange(new[] { "menuItem", "e", "itemId", "itemIndex", "tag" });
				var converter = new AjaxEventJsonConverter {
					EventName = "MenuItemClick"
				};
				writer.WriteValue("menuitemclick", converter, MenuItemClick, null, ConfigOwner);
			}
			if (!Click.IsDefault) {
				Click.ArgumentList.AddRange(new[] { "el", "e" });
				var converter = new AjaxEventJsonConverter {
					EventName = "Click"
				};
				writer.WriteValue("click", converter, Click, null, ConfigOwner);
			}
		}

		/// <summary>
		/// A copy made through the copy constructor, so it holds new event objects.
		/// </summary>
		public override object Clone() {
			return new MenuPanelAjaxEvents(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The field is checked so that a Click never created is not written.
			if (_click != null) {
				writer.WriteStartObject(ClickPropertyName);
				Click.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}
}
