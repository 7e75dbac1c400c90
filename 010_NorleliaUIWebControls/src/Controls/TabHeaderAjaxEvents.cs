/*
 * Holds the lazily created AJAX event definitions of a tab header (menu item click, click, menu
 * hide, menu show and caption change) and carries them through schema metadata, copies and client
 * configuration. Only Click, MenuShow and CaptionChange are written to and read from metadata and
 * copied by the copy constructor. MenuItemClick and MenuHide appear only in the client
 * configuration. An event is written to the client config only when it is not in its default
 * state. The file also defines the page designer class for tab headers.
 */
namespace Norlelia.UI.WebControls.Controls {
	#region Class: TabHeaderAjaxEvents

	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// Tab header AJAX events.
	/// </summary>
	[DesignModeEvent(Name="MenuShow", Position=2, MetaPropertyName="DX2", UsageType=DesignModeUsageType.SchemaCatalog)]
	[DesignModeEvent(Name="Click", Position=1, MetaPropertyName="DX1", UsageType=DesignModeUsageType.Server)]
	[DesignModeEvent(Name="CaptionChange", MetaPropertyName="DX3", UsageType=DesignModeUsageType.Client)]
	[DesignModeClass(DefEvent="Click")]	
	public class TabHeaderAjaxEvents : ComponentAjaxEvents {

		#region Constants: Private
		
		/// <summary>
		/// Keys that ApplyMetaDataValue matches and WriteMetaData writes.
		/// </summary>
		private const string ClickPropertyName = "DX1";

		private const string MenuShowPropertyName = "DX2";
		
		private const string CaptionChangePropertyName = "DX3";

		#endregion
		
		#region Fields: Private
		
		/// <summary>
		/// Each event field stays null until its property is first read.
		/// </summary>
		private ComponentAjaxEvent _menuItemClick;

		private PageComponentConfirmableAjaxEvent _click;

		private PageComponentAjaxEvent _menuHide;
		
		private PageComponentAjaxEvent _menuShow;

		private ComponentAjaxEvent _captionChange;
		
		#endregion

		#region Constructors: Public
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TabHeaderAjaxEvents" /> class.
		/// </summary>
		/// <param name="parentControl">Parent web control.</param>
		public TabHeaderAjaxEvents(WebControl parentControl)
			: base(parentControl) { }

		
		/// <summary>
		/// Copies only the events the source has created, building each one from the source event
		/// and setting this instance as its parent.
		/// </summary>
		public TabHeaderAjaxEvents(TabHeaderAjaxEvents source)
			: base(source) {
				if (source._click != null) {
					_click = new PageComponentConfirmableAjaxEvent(source.Click);
					_click.ParentAjaxEvents = this;
				}
				if (source._menuShow != null) {
					_menuShow = new PageComponentAjaxEvent(source.MenuShow);
					_menuShow.ParentAjaxEvents = this;
				}
				if (source._captionChange != null) {
					_captionChange = new ComponentAjaxEvent(source.CaptionChange);
					_captionChange.ParentAjaxEvents = this;
				}
		}

		#endregion
		

		#region Properties: Public
		
		/// <summary>
		/// Occurs when item clicked.
		/// </summary>
		[ListenerArgument(0, "menuItem", typeof(object))]
		[ListenerArgument(1, "e", typeof(TabHeader), "Ext.EventObject")]
		[ListenerArgument(2, "itemId", typeof(string))]
		[ListenerArgument(3, "itemIndex", typeof(int))]
		[ListenerArgument(4, "tag", typeof(string))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent MenuItemClick {
			get {
				// When created, the event gets raw itemId, itemIndex and tag parameters.
				if (_menuItemClick == null) {
					_menuItemClick = new ComponentAjaxEvent(this);
					_menuItemClick.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("itemIndex", "itemIndex", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				return _menuItemClick;
			}
		}
				
		/// <summary>
		/// Occurs when button clicked.
		/// </summary>
		[ListenerArgument(0, "el", typeof(Button), "this")]
		[ListenerArgument(1, "e", typeof(object), "The click event")]		
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual PageComponentConfirmableAjaxEvent Click {
			get {
				if (_click == null) {
					_click = new PageComponentConfirmableAjaxEvent(this);
				}
				return _click;
			}
		}

		/// <summary>
		/// Occurs after the menu encoded in the menu attribute has hidden.
		/// </summary>
		[ListenerArgument(0, "el", typeof(Button), "this")]
		[ListenerArgument(1, "menu", typeof(object), "Menu")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual PageComponentAjaxEvent MenuHide {
			get {
				if (_menuHide == null) {
					_menuHide = new PageComponentAjaxEvent(this);
				}
				return _menuHide;
			}
		}
						
		/// <summary>
		/// Occurs after the menu encoded in the menu attribute has shown.
		/// </summary>		
		[ListenerArgument(0, "el", typeof(Button), "this")]
		[ListenerArgument(1, "menu", typeof(object), "Menu")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual PageComponentAjaxEvent MenuShow {
			get {
				if (_menuShow == null) {
					_menuShow = new PageComponentAjaxEvent(this);
				}
				return _menuShow;
			}
		}						

		/// <summary>
		/// Occurs when caption changed.
		/// </summary>
		[ListenerArgument(0, "el", typeof(Panel), "The Panel which has had its caption changed.")]
		[ListenerArgument(1, "caption", typeof(string), "new caption.")]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires after the Panel caption has been set or changed.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent CaptionChange {
			get {
				if (_captionChange == null) {
					_captionChange = new ComponentAjaxEvent(this);
				}				
				return _captionChange;
			}
		}

		#endregion
		
		#region Methods

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Each known key holds a nested object that the matching event reads; reading the
			// property creates the event if needed. Keys that match no case are ignored here.
			switch (reader.CurrentName) {
				case ClickPropertyName:
					reader.ReadInto();
					Click.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case MenuShowPropertyName:
					reader.ReadInto();
					MenuShow.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case CaptionChangePropertyName:
					reader.ReadInto();
					CaptionChange.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			// After metadata is applied, each event that has been created gets this instance as
			// its parent.
			if (_click != null) {
				_click.ParentAjaxEvents = this;
			}
			if (_menuShow != null) {
				_menuShow.ParentAjaxEvents = this;
			}
			if (_captionChange != null) {
				_captionChange.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: public

		/// <summary>
		/// Создает конфигурационные данные для инициализации клиентского контрола.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Each event not in its default state gets its client argument names appended in order
			// and is written under a lowercase key, with a converter named after the event.
			// Reading each property here creates any event that did not exist yet.
			if (!MenuItemClick.IsDefault) {
				// The argument names must follow the ListenerArgument order on the property.
				MenuItemClick.ArgumentList.AddRange(new [] { "menuItem", "e", "itemId", "itemIndex", "tag" });
				var menuItemClickConverter = new AjaxEventJsonConverter {EventName = "MenuItemClick"};
				writer.WriteValue("menuitemclick", menuItemClickConverter, MenuItemClick, null, ConfigOwner);
			}
			if (!Click.IsDefault) {
				// Names match the order of the ListenerArgument attributes on Click.
				Click.ArgumentList.AddRange(new [] { "el", "e" });
				var clickConverter = new AjaxEventJsonConverter {EventName = "Click"};
				writer.WriteValue("click", clickConverter, Click, null, ConfigOwner);
			}
			if (!MenuHide.IsDefault) {
				MenuHide.ArgumentList.AddRange(new [] { "el", "menu" });
				var menuHideConverter = new AjaxEventJsonConverter {EventName = "MenuHide"};
				writer.WriteValue("menuhide", menuHideConverter, MenuHide, null, ConfigOwner);
			}
			if (!MenuShow.IsDefault) {
				MenuShow.ArgumentList.AddRange(new [] { "el", "menu" });
				var menuShowConverter = new AjaxEventJsonConverter { EventName = "MenuShow" };
				writer.WriteValue("menushow", menuShowConverter, MenuShow, null, ConfigOwner);
			}
			if (!CaptionChange.IsDefault) {
				CaptionChange.ArgumentList.AddRange(new [] { "el", "caption" });
				var labelConverter = new AjaxEventJsonConverter { EventName = "CaptionChange" };
				writer.WriteValue("captionchange", labelConverter, CaptionChange, null, ConfigOwner);
			}
		}
		
		public override object Clone() {
			// Cloning goes through the copy constructor.
			return new TabHeaderAjaxEvents(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Writes only events that have been created, each as a nested object under its key.
			if (_click != null) {
				writer.WriteStartObject(ClickPropertyName);
				_click.WriteMetaData(writer);
				writer.WriteFinishObject();
			}			
			if (_menuShow != null) {
				writer.WriteStartObject(MenuShowPropertyName);
				_menuShow.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_captionChange != null) {
				writer.WriteStartObject(CaptionChangePropertyName);
				_captionChange.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

		#endregion
	}
	#endregion

	#region Class: TabHeaderControlPageDesigner

	/// <summary>
	/// Описывает дизайнер страниц для класса <see cref="TabHeader"/>.
	/// </summary>
	public class TabHeaderControlPageDesigner : PageSchemaSimpleControlDesigner {

		#region Vars: Public

		public override bool ParentDepended {
			get {
				// This designer always reports true here.
				return true;
			}
		}

		public override bool AllowAddChildren {
			get {
				// This designer always reports false here, so it allows no child controls to be
				// added.
				return false;
			}
		}
		
		#endregion
	}

	#endregion

}
