/*
 * Defines a tool button that sits in the Tools list of a BaseEdit parent, along with its event set
 * and a date-time variant. ToolButtonAjaxEvents holds Click and MenuItemClick, both created lazily
 * and both sent to the client when not default. Only Click is written to and read from metadata.
 * ToolButton owns one event set, attached through the getter or the private setter. It acts on the
 * client by queueing scripts on its parent that address the button by its position in the parent's
 * Tools. The page designer marks the button as parent-dependent and links menu item types to it.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.ComponentModel;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	
	#region Class: ToolButtonAjaxEvents
	
	/// <summary>
	/// Click is the designer's default event and maps to the metadata key used by
	/// ApplyMetaDataValue and WriteMetaData.
	/// </summary>
	[DesignModeClass(DefEvent = "Click")]
	[DesignModeEvent(
		Name = "Click",
		Group = "General",
		Position = 1,
		UsageType = DesignModeUsageType.None,
		MetaPropertyName = ClickPropertyName)
	]
	public class ToolButtonAjaxEvents: ComponentAjaxEvents
	{
		
		#region Constants: Private
		
		/// <summary>
		/// Only Click has a metadata key, so MenuItemClick is not stored or read as metadata.
		/// </summary>
		private const string ClickPropertyName = "EF1";
		
		#endregion
		
		#region Fields: Private
		
		private ComponentAjaxEvent _click;
		private ComponentAjaxEvent _menuItemClick;
		
		#endregion
		
		#region Properties: Public
		
		/// <summary>
		/// Fires when this item is clicked.
		/// </summary>
		[ListenerArgument(1, "e", typeof(object), "Ext.EventObject")]
		[ListenerArgument(0, "el", typeof(ToolButton), "this")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[Description("Fires when this item is clicked")]
		public virtual ComponentAjaxEvent Click {
			get {
				// Created on first read with this set as owner.
				if (_click == null) {
					_click = new ComponentAjaxEvent(this);
				}
				return _click;
			}
		}

		/// <summary>
		/// Fires when this item is clicked
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ListenerArgument(3, "itemIndex", typeof(int))]
		[ListenerArgument(4, "tag", typeof(string))]
		[ListenerArgument(1, "e", typeof(ToolButton), "Ext.EventObject")]
		[ListenerArgument(2, "itemId", typeof(string))]
		[ListenerArgument(0, "menuItem", typeof(object))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public virtual ComponentAjaxEvent MenuItemClick {
			get {
				// On first creation the event receives itemId, itemIndex and tag as Raw extra
				// parameters. Because this happens only at creation, repeated reads don't add them
				// again.
				if (_menuItemClick == null) {
					_menuItemClick = new ComponentAjaxEvent(this);
					_menuItemClick.ExtraParameters.Add(new Parameter("itemId", "itemId",
						ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("itemIndex", "itemIndex",
						ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("tag", "tag",
						ParameterMode.Raw));
				}
				return _menuItemClick;
			}
		}
		
		#endregion
		
		#region Constructors: Public
		
		public ToolButtonAjaxEvents(WebControl parentControl)
			: base(parentControl) {}
			
		/// <summary>
		/// Only Click is copied from the source, and the copy is re-attached to the new set.
		/// </summary>
		public ToolButtonAjaxEvents(ToolButtonAjaxEvents source) : base(source) {
			if (source._click != null) {
				_click = new ComponentAjaxEvent(source._click);
				_click.ParentAjaxEvents = this;
			}
		}
		
		#endregion
		
		#region Methods: Protected
		
		/// <summary>
		/// A Click key steps into the nested object, lets the event read itself and steps back out.
		/// Other keys are left to the base.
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
		
		/// <summary>
		/// Re-attaches a Click read from metadata to this set once all entries are applied.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			if (_click != null) {
				_click.ParentAjaxEvents = this;
			}
		}
		
		#endregion
		
		#region Methods: Public
		
		/// <summary>
		/// Click sends el and e. MenuItemClick sends menuItem, e, itemId, itemIndex and tag,
		/// matching its ListenerArgument indexes. Each is written only when not in its default
		/// state.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (Click.IsDefault == false) {
				Click.ArgumentList.AddRange(new string[] {"el", "e"});
				var converter = new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
					EventName = "Click"
				};
				writer.WriteValue("click", converter, Click, null, ConfigOwner);
			}
			if (MenuItemClick.IsDefault == false) {
				MenuItemClick.ArgumentList.AddRange(new string[] {"menuItem", "e", "itemId", "itemIndex", "tag"});
				var converter = new Norlelia.UI.WebControls.Utilities.Json.Converters.AjaxEventJsonConverter {
					EventName = "MenuItemClick"
				};
				writer.WriteValue("menuitemclick", converter, MenuItemClick, null, ConfigOwner);
			}
		}
		
		#endregion
		
		#region Methods: Public
		
		public override object Clone() {
			return new ToolButtonAjaxEvents(this);
		}
		
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Writes Click only when it has been created.
			if (_click != null) {
				writer.WriteStartObject(ClickPropertyName);
				_click.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		
		#endregion
		
	}
	
	#endregion

	#region Class: ToolButtonControlPageDesigner

	public class ToolButtonControlPageDesigner : PageSchemaSimpleControlDesigner
	{
		#region Properties: Public
		
		/// <summary>
		/// Marks tool buttons as depending on their parent in the page designer.
		/// </summary>
		public override bool ParentDepended {
			get {
				return true;
			}
		}
		
		#endregion
		
		#region Methods: Protected
		
		/// <summary>
		/// Adds MenuItem, MenuSeparator and CheckMenuItem, looked up by name, as many-to-many
		/// dependences on top of the base ones.
		/// </summary>
		protected override void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
			base.InitializeDependenceCollection(dependenceCollection);
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("MenuItem"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("MenuSeparator"), PageSchemaControlTypeDependenceType.ManyToMany));
			dependenceCollection.Add(new PageSchemaControlTypeDependence(PageSchemaControlTypeManager.GetInstanceByName("CheckMenuItem"), PageSchemaControlTypeDependenceType.ManyToMany));
		}
		
		#endregion
		
	}
	#endregion

	#region Controls: ToolButton
	
	/// <summary>
	/// The AjaxEvents designer property names the same metadata key as the constant below.
	/// </summary>
	[DesignModeProperty(
		Name = "AjaxEvents",
		UsageType = DesignModeUsageType.All,
		MetaPropertyName = "EE1"
	)]
	[InstanceOf(ClassName = "Norlelia.ToolButton")]
	[DefaultEvent("Click")]
	[DesignModeClass(UsageType = DesignModeUsageType.None)]
	[PageDesigner(typeof(ToolButtonControlPageDesigner))]
	[DesignModeProperty(
		Name = "Caption",
		ForeignPackageEditMode = ForeignPackageEditMode.Text,
		UsageType = DesignModeUsageType.All)
	]
	public class ToolButton : ToolButtonBase
	{
		#region Constants: Private

		private const string AjaxEventsPropertyName = "EE1";

		#endregion

		#region Constructors: Public

		public ToolButton() {}
		
		/// <summary>
		/// Deep-copies the event set only if the source had one, attaching it through the private
		/// setter.
		/// </summary>
		public ToolButton(ToolButton source) : base(source) {
			if (source._ajaxEvents != null) {
				AjaxEvents = new ToolButtonAjaxEvents(source._ajaxEvents);
			}
		}
		#endregion
		
		#region Fields: Private
		
		private ToolButtonAjaxEvents _ajaxEvents;
		
		#endregion
		#region Properties: Public

		/// <summary>
		/// XType extjs control.
		/// </summary>
		public override string XTypeName {
			get {
				return "toolbutton";
			}
		}

		/// <summary>
		/// Tool index.
		/// </summary>
		public int Index {
			get {
				// Parent must be a BaseEdit, or the cast throws. The result is this button's
				// position in the parent's Tools.
				return ((BaseEdit)Parent).Tools.IndexOf(this);
			}
		}

		/// <summary>
		/// Server-side AjaxEventHandlers
		/// </summary>
		[ViewStateMember]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Server-side AjaxEventHandlers")]
		public ToolButtonAjaxEvents AjaxEvents {
			get {
				// Builds the set on first read, wires it to this button and matches the button's
				// ViewState tracking.
				if (_ajaxEvents == null) {
					_ajaxEvents = new ToolButtonAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor to attach a copied set with the same parent, owner and
			// tracking setup as a new one.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((System.Web.UI.IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}
		#endregion

		#region Methods: Public
		
		/// <summary>
		/// After the base keys, reads the nested events object under the events key, creating the
		/// set if needed.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}
		
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}
		
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
		}
		
		/// <summary>
		/// Shows button.
		/// </summary>
		public override void Show() {
			// For example, a parent with ClientID edit1 and this button third in its Tools gives
			// edit1.tools[2].show(). The script is queued on the parent, not on this button.
			var owner = (WebControl)Parent;
			owner.AddScript("{0}.tools[{1}].show()",
				owner.ClientID, Index);
		}

		/// <summary>
		/// Hides button.
		/// </summary>
		public override void Hide() {
			// Same addressing as Show, calling hide instead.
			var owner = (WebControl)Parent;
			owner.AddScript("{0}.tools[{1}].hide()",
				owner.ClientID, Index);
		}

		#endregion
		
		#region Methods: Public
		
		public override object Clone() {
			return new ToolButton(this);
		}
		
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The AjaxEvents getter creates the set when missing, so the nested object is written
			// even with no events configured.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		
		#endregion
		
	}
	#endregion

	#region Controls: DateTimeToolButton
	
	public class DateTimeToolButton : ToolButton
	{
		#region Constructors: Public

		public DateTimeToolButton() {}

		public DateTimeToolButton(DateTimeToolButton source) : base(source) {}
		
		#endregion

		#region Properties: Public

		/// <summary>
		/// Specifies date (or DateTime) format used by control
		/// </summary>
		[DefaultValue(DateTimeValueKind.DateTime)]
		public DateTimeValueKind ControlType {
			get {
				object value = ViewState["ControlType"];
				// No stored value reads as DateTime.
				return (value == null) ? DateTimeValueKind.DateTime : (DateTimeValueKind)value;
			}
			set {
				ViewState["ControlType"] = value;
			}
		}

		#endregion
		
		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Written lower-cased and paired with DateTime, the same fallback the getter uses.
			writer.WriteValueToLower("controlType", ControlType, DateTimeValueKind.DateTime);
		}
		
		/// <summary>
		/// Clones control.
		/// </summary>
		public override object Clone() {
			return new DateTimeToolButton(this);
		}

		#endregion
	}

	#endregion

}
