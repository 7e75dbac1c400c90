/*
 * Holds seven client events of a schema design mode manager, each created on first read with this
 * object as its parent. The copy constructor copies only the events the source has already created
 * and sets each copy's ParentAjaxEvents to the new object; Clone goes through it.
 * WriteInitialConfig writes the base events first, then every created event that is not default,
 * each under a lowercase client key with a converter that carries its event name.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: SchemaDesignModeManagerAjaxEvents

	/// <summary>
	/// The events the client of a schema designer raises on its design mode manager: items added,
	/// moved or removed, the selection or a property of the selected item changed, a designer setting
	/// changed.
	/// </summary>
	public class SchemaDesignModeManagerAjaxEvents : ComponentAjaxEvents
	{
		#region Fields: Private

		/// <summary>
		/// Each field stays null until its property is read or the copy constructor fills it, and
		/// WriteInitialConfig skips null fields, so an event that was never touched costs nothing
		/// in the client config.
		/// </summary>
		private ComponentAjaxEvent _itemMove;
		private ComponentAjaxEvent _itemRemove;
		private ComponentAjaxEvent _itemsAdd;
		private ComponentAjaxEvent _itemsRemove;
		private ComponentAjaxEvent _propertyChanged;
		private ComponentAjaxEvent _selectionChanged;
		private ComponentAjaxEvent _settingChanged;

		#endregion

		#region Constructors: Public

		public SchemaDesignModeManagerAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// An event the source never created stays null here too, so the copy writes the same set
		/// of events as the source.
		/// </summary>
		public SchemaDesignModeManagerAjaxEvents(SchemaDesignModeManagerAjaxEvents source) : base(source) {
			if (source._itemMove != null) {
				_itemMove = new ComponentAjaxEvent(source._itemMove) {
					ParentAjaxEvents = this
				};
			}
			if (source._itemRemove != null) {
				_itemRemove = new ComponentAjaxEvent(source._itemRemove) {
					ParentAjaxEvents = this
				};
			}
			if (source._itemsAdd != null) {
				_itemsAdd = new ComponentAjaxEvent(source._itemsAdd) {
					ParentAjaxEvents = this
				};
			}
			if (source._itemsRemove != null) {
				_itemsRemove = new ComponentAjaxEvent(source._itemsRemove) {
					ParentAjaxEvents = this
				};
			}
			if (source._propertyChanged != null) {
				_propertyChanged = new ComponentAjaxEvent(source._propertyChanged) {
					ParentAjaxEvents = this
				};
			}
			if (source._selectionChanged != null) {
				_selectionChanged = new ComponentAjaxEvent(source._selectionChanged) {
					ParentAjaxEvents = this
				};
			}
			if (source._settingChanged != null) {
				_settingChanged = new ComponentAjaxEvent(source._settingChanged) {
					ParentAjaxEvents = this
				};
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The first read creates the event with this as parent and caches it, and later reads
		/// return that same object. All seven properties follow this pattern, but
		/// WriteInitialConfig and the copy constructor read the fields, so an override of a
		/// property does not change what they see.
		/// </summary>
		public virtual ComponentAjaxEvent ItemMove {
			get {
				return _itemMove ?? (_itemMove = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent ItemRemove {
			get {
				return _itemRemove ?? (_itemRemove = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent ItemsAdd {
			get {
				return _itemsAdd ?? (_itemsAdd = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent ItemsRemove {
			get {
				return _itemsRemove ?? (_itemsRemove = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent PropertyChanged {
			get {
				return _propertyChanged ?? (_propertyChanged = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent SelectionChanged {
			get {
				return _selectionChanged ?? (_selectionChanged = new ComponentAjaxEvent(this));
			}
		}

		public virtual ComponentAjaxEvent SettingChanged {
			get {
				return _settingChanged ?? (_settingChanged = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Only events that exist and are not default are written. For example, if just
		/// SelectionChanged was read and changed from its default, a single "selectionchanged"
		/// entry follows the base entries, and the other six are skipped.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (_itemMove != null && !_itemMove.IsDefault) {
				writer.WriteValue("itemmove", new AjaxEventJsonConverter { EventName = "ItemMove" }, _itemMove, null,
					ConfigOwner);
			}
			if (_itemRemove != null && !_itemRemove.IsDefault) {
				writer.WriteValue("itemremove", new AjaxEventJsonConverter { EventName = "ItemRemove" }, _itemRemove, null,
					ConfigOwner);
			}
			if (_itemsAdd != null && !_itemsAdd.IsDefault) {
				writer.WriteValue("itemsadd", new AjaxEventJsonConverter { EventName = "ItemsAdd" }, _itemsAdd, null,
					ConfigOwner);
			}
			if (_itemsRemove != null && !_itemsRemove.IsDefault) {
				writer.WriteValue("itemsremove", new AjaxEventJsonConverter { EventName = "ItemsRemove" }, _itemsRemove, null,
					ConfigOwner);
			}
			if (_propertyChanged != null && !_propertyChanged.IsDefault) {
				writer.WriteValue("propertychanged", new AjaxEventJsonConverter { EventName = "PropertyChanged" }, _propertyChanged, null,
					ConfigOwner);
			}
			if (_selectionChanged != null && !_selectionChanged.IsDefault) {
				writer.WriteValue("selectionchanged", new AjaxEventJsonConverter { EventName = "SelectionChanged" }, _selectionChanged, null,
					ConfigOwner);
			}
			if (_settingChanged != null && !_settingChanged.IsDefault) {
				writer.WriteValue("settingchanged", new AjaxEventJsonConverter { EventName = "SettingChanged" }, _settingChanged, null,
					ConfigOwner);
			}
		}

		/// <summary>
		/// Copies through the copy constructor, so events the source never created stay null in the
		/// clone as well.
		/// </summary>
		public override object Clone() {
			return new SchemaDesignModeManagerAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
