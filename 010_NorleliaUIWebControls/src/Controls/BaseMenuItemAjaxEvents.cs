/*
 * Defines the server- and client-side events of a menu item: activate, click, prepare-menu,
 * menu-item-click and deactivate. Each event object is created lazily by its property getter, and
 * the getters for click, prepare-menu and menu-item-click add their raw extra parameters at that
 * moment. Only click and prepare-menu take part in metadata and copying: they are written under
 * short keys, read back in ApplyMetaDataValue, copied by the copy constructor and re-parented in
 * CompleteApplyingMetaDataValues. WriteInitialConfig emits a client listener for every event that
 * is not in its default state, after filling in its argument names.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text.RegularExpressions;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// Base ajax events of <see cref="BaseMenuItem"/> class.
	/// </summary>
	[DesignModeClass(DefEvent = "Click")]
	[DesignModeGroup(Name = "Action", Position = 1)]
	[DesignModeEvent(Name = "Click", Group = "Action", Position = 1, UsageType = DesignModeUsageType.ServerAndClient)]
	[DesignModeEvent(Name = "PrepareMenu", Group = "Action", Position = 2, UsageType = DesignModeUsageType.ServerAndClient)]
	public class BaseMenuItemAjaxEvents : ComponentAjaxEvents
	{
		#region Constants: Private

		/// <summary>
		/// Metadata key for the click event; WriteMetaData and ApplyMetaDataValue must use the same
		/// key for a round trip to work.
		/// </summary>
		private const string ClickPropertyName = "CU1";

		private const string PrepareMenuPropertyName = "CU2";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Backing fields stay null until their property is first read, so a null field means the
		/// event was never created; WriteMetaData relies on this to skip events.
		/// </summary>
		private ComponentAjaxEvent _activate;

		private ConfirmableAjaxEvent _click;

		private ComponentAjaxEvent _prepareMenu;

		private ComponentAjaxEvent _menuItemClick;

		private ComponentAjaxEvent _deactivate;

		#endregion

		#region Constructors: Public

		public BaseMenuItemAjaxEvents(WebControl parentControl) : base(parentControl) {}

		/// <summary>
		/// Used by Clone; only click and prepare-menu are copied and re-parented to the new
		/// instance, so the copy's activate, menu-item-click and deactivate fields start out null.
		/// </summary>
		public BaseMenuItemAjaxEvents(BaseMenuItemAjaxEvents source) : base(source) {
			if (source._click != null) {
				_click = new ConfirmableAjaxEvent(source._click) {ParentAjaxEvents = this};
			}
			if (source._prepareMenu != null) {
				_prepareMenu = new ComponentAjaxEvent(source._prepareMenu) {ParentAjaxEvents = this};
			}
		}

		#endregion

		#region Properties: Public

		[NotifyParentProperty(true)]
		[Description("Fires when this item is activated")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "el", typeof(BaseMenuItem), "this")]
		public virtual ComponentAjaxEvent Activate {
			get {
				return _activate ?? (_activate = new ComponentAjaxEvent(this));
			}
		}

		[ListenerArgument(0, "el", typeof(BaseMenuItem), "this")]
		[ListenerArgument(1, "e", typeof(object), "Ext.EventObject")]
		[ListenerArgument(2, "tag", typeof(string))]
		[NotifyParentProperty(true)]
		[Description("Fires when this item is clicked")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ConfirmableAjaxEvent Click {
			get {
				if (_click == null) {
					// The raw tag parameter is added only when the event is created, so repeated
					// reads of the property do not add it again.
					_click = new ConfirmableAjaxEvent(this);
					_click.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				return _click;
			}
		}

		[ListenerArgument(0, "el", typeof(BaseMenuItem), "this")]
		[ListenerArgument(1, "tag", typeof(string))]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent PrepareMenu {
			get {
				if (_prepareMenu == null) {
					_prepareMenu = new ComponentAjaxEvent(this);
					_prepareMenu.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				return _prepareMenu;
			}
		}

		[ListenerArgument(0, "menuItem", typeof(object))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ListenerArgument(1, "e", typeof(BaseMenuItem), "Ext.EventObject")]
		[ListenerArgument(2, "itemId", typeof(string))]
		[ListenerArgument(3, "itemIndex", typeof(int))]
		[ListenerArgument(4, "tag", typeof(string))]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent MenuItemClick {
			get {
				if (_menuItemClick == null) {
					_menuItemClick = new ComponentAjaxEvent(this);
					// Three raw parameters are added in the order itemId, itemIndex, tag.
					_menuItemClick.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("itemIndex", "itemIndex", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				return _menuItemClick;
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description("Fires when this item is deactivated")]
		[ListenerArgument(0, "el", typeof(BaseMenuItem), "this")]
		public virtual ComponentAjaxEvent Deactivate {
			get {
				return _deactivate ?? (_deactivate = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Reads specific meta data value.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// After the base class has seen the value, the reader's current name picks the event
			// to fill, and names other than the two keys are ignored here. ReadInto and ReadOut
			// bracket the nested object, and reading through the property creates the event if it
			// is still null.
			switch (reader.CurrentName) {
				case ClickPropertyName: {
					reader.ReadInto();
					Click.ReadMetaData(reader);
					reader.ReadOut();
					break;
				}
				case PrepareMenuPropertyName: {
					reader.ReadInto();
					PrepareMenu.ReadMetaData(reader);
					reader.ReadOut();
					break;
				}
			}
		}

		/// <summary>
		/// Implementation IMetaDataSupport.CompleteApplyingMetaDataValues().
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			// Runs after metadata has been applied and points each existing click and prepare-menu
			// event back at this instance as its parent.
			if (_click != null) {
				_click.ParentAjaxEvents = this;
			}
			if (_prepareMenu != null) {
				_prepareMenu.ParentAjaxEvents = this;
			}
		}


		/// <summary>
		/// Writes configuration depending on the properties only.
		/// </summary>
		/// <param name="writer">Json writer.</param>
		/// <param name="owner">Owner of this class.</param>
		public override void WriteInitialConfig(ClientConfigWriter writer,
			IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// Reading each property here creates its event if it is absent, so after this method
			// all five backing fields are non-null and a later WriteMetaData writes both click and
			// prepare-menu entries.
			if (!Activate.IsDefault) {
				// Argument names for the client listener, in the same order as the
				// ListenerArgument attributes on the property.
				Activate.ArgumentList.AddRange(new[] {"el"});
				var converter = new AjaxEventJsonConverter {EventName = "Activate"};
				// The lowercase key is the client event name, while the converter gets the
				// Pascal-case server event name.
				writer.WriteValue("activate", converter, Activate, null, ConfigOwner);
			}
			if (!Click.IsDefault) {
				Click.ArgumentList.AddRange(new[] {"el", "e", "tag"});
				var converter = new AjaxEventJsonConverter {EventName = "Click"};
				writer.WriteValue("click", converter, Click, null, ConfigOwner);
			}
			if (!PrepareMenu.IsDefault) {
				PrepareMenu.ArgumentList.AddRange(new[] {"el", "tag"});
				var converter = new AjaxEventJsonConverter {EventName = "PrepareMenu"};
				writer.WriteValue("preparemenu", converter, PrepareMenu, null, ConfigOwner);
			}
			if (!MenuItemClick.IsDefault) {
				MenuItemClick.ArgumentList.AddRange(new[] {"menuItem", "e", "itemId", "itemIndex", "tag"});
				var converter = new AjaxEventJsonConverter {EventName = "MenuItemClick"};
				writer.WriteValue("menuitemclick", converter, MenuItemClick, null,  ConfigOwner);
			}
			if (!Deactivate.IsDefault) {
				Deactivate.ArgumentList.AddRange(new[] {"el"});
				var converter = new AjaxEventJsonConverter {EventName = "Deactivate"};
				writer.WriteValue("deactivate", converter, Deactivate, null, ConfigOwner);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			// Delegates to the copy constructor, so the clone carries only the click and
			// prepare-menu events of this instance.
			return new BaseMenuItemAjaxEvents(this);
		}

		/// <summary>
		/// Writes meta character data.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each created event is written as a nested object under its short key, matching the
			// ReadInto and ReadOut nesting that ApplyMetaDataValue expects.
			if (_click != null) {
				writer.WriteStartObject(ClickPropertyName);
				_click.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_prepareMenu != null) {
				writer.WriteStartObject(PrepareMenuPropertyName);
				_prepareMenu.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}
}
