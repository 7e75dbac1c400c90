/*
 * Holds the client-side AJAX event definitions of a multi-level tabs control and moves them
 * between stored metadata, the client configuration sent to the browser, and cloned copies. Each
 * event object is created lazily by its property getter, so its field stays null until something
 * reads it. ApplyMetaDataValue fills events from a DataReader, and CompleteApplyingMetaDataValues
 * then sets ParentAjaxEvents on those that exist. WriteMetaData writes only the created events
 * back out, while WriteInitialConfig emits only events whose IsDefault is false, each under its
 * client event name with its listener argument names.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: MultiLevelTabsAjaxEvents

	using System;
	using System.Web.UI;
	using System.ComponentModel;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using System.ComponentModel.Design;
	using Norlelia.Reports;

	/// <summary>Represents AJAX events of the multi-level tabs control.</summary>
	[DesignModeEvent(Name = "BeforeTabChange", Group = "Action", MetaPropertyName = BeforeTabChangePropertyName)]
	[DesignModeEvent(Name = "TabChange", Group = "Action", MetaPropertyName = TabChangePropertyName)]
	[DesignModeEvent(Name = "FirstLevelTabChange", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeEvent(Name = "MenuItemClick", Group = "Action", MetaPropertyName = MenuItemClickPropertyName)]
	[DesignModeClass(DefEvent = "TabChange")]
	[DesignModeEvent(Name = "Expand", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeEvent(Name = "Collapse", UsageType = DesignModeUsageType.Advanced)]
	public class MultiLevelTabsAjaxEvents: ContainerAjaxEvents
	{

		#region Constants

		/// <summary>
		/// Short keys that name each event's nested object in metadata; WriteMetaData and
		/// ApplyMetaDataValue must use the same key, and changing one means previously stored
		/// values for that event are no longer matched on reading. FirstLevelTabChange has no key,
		/// so it is neither written nor read as metadata.
		/// </summary>
		private const string TabChangePropertyName = "EB1";
		private const string MenuItemClickPropertyName = "EB4";
		private const string BeforeTabChangePropertyName = "EB2";
		private const string LinkClickPropertyName = "EB3";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Backing fields for the event properties; null means the event was never read, which
		/// WriteMetaData, CompleteApplyingMetaDataValues and the copy constructor use to skip it.
		/// </summary>
		private ComponentAjaxEvent _beforeTabChange = null;
		private ComponentAjaxEvent _tabChange = null;
		private ComponentAjaxEvent _firstLevelTabChange = null;
		private ComponentAjaxEvent _menuItemClick = null;
		private ComponentAjaxEvent _linkClick = null;

		#endregion

		#region Constructors: Public

		/// <exclude/>
		public MultiLevelTabsAjaxEvents(WebControl parentControl) : base(parentControl) { }

		/// <exclude/>
		public MultiLevelTabsAjaxEvents(MultiLevelTabsAjaxEvents source) : base(source) {
			// Copies only the events the source had already created, so untouched events stay null
			// in the copy as well. Each copy's ParentAjaxEvents is set to this instance so it
			// refers to the new container rather than the source. Reading source.BeforeTabChange
			// and the like after the null check returns the existing field and creates nothing.
			if (source._beforeTabChange != null) {
				_beforeTabChange = new ComponentAjaxEvent(source.BeforeTabChange);
				_beforeTabChange.ParentAjaxEvents = this;
			}
			if (source._tabChange != null) {
				_tabChange = new ComponentAjaxEvent(source.TabChange);
				_tabChange.ParentAjaxEvents = this;
			}
			if (source._menuItemClick != null) {
				_menuItemClick = new ComponentAjaxEvent(source.MenuItemClick);
				_menuItemClick.ParentAjaxEvents = this;
			}
			if (source._linkClick != null) {
				_linkClick = new ComponentAjaxEvent(source.LinkClick);
				_linkClick.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public

		/// <exclude/>
		[ListenerArgument(0, "el", typeof(MultiLevelTabs), "this")]
		[ListenerArgument(1, "newTab", typeof(TabHeader), "The tab being activated")]
		[ListenerArgument(2, "currentTab", typeof(TabHeader), "The current active tab")]
		[Description("Fires before the active tab changes. Handlers can return false to cancel the tab change.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeTabChange {
			get {
				// Created on first read with this container passed in; any read makes the field
				// non-null.
				if (_beforeTabChange == null) {
					_beforeTabChange = new ComponentAjaxEvent(this);
				}
				return _beforeTabChange;
			}
		}

		/// <exclude/>
		[ListenerArgument(0, "el", typeof(MultiLevelTabs), "this")]
		[ListenerArgument(1, "tab", typeof(TabHeader), "The new active tab")]
		[ListenerArgument(2, "tag", typeof(TabHeader), "Tag of active tab")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent TabChange {
			get {
				if (_tabChange == null) {
					_tabChange = new ComponentAjaxEvent(this);
				}
				return _tabChange;
			}
		}

		/// <exclude/>
		[ListenerArgument(0, "el", typeof(MultiLevelTabs), "this")]
		[ListenerArgument(1, "tab", typeof(TabHeader), "The new active tab")]
		[ListenerArgument(2, "tag", typeof(TabHeader), "Tag of active tab")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent FirstLevelTabChange {
			get {
				if (_firstLevelTabChange == null) {
					_firstLevelTabChange = new ComponentAjaxEvent(this);
				}
				return _firstLevelTabChange;
			}
		}

		/// <exclude/>
		[ListenerArgument(0, "el", typeof(MultiLevelTabs), "this")]
		[ListenerArgument(1, "tab", typeof(TabHeader), "The new active tab")]
		[ListenerArgument(2, "tag", typeof(TabHeader), "Tag of active tab")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent MenuItemClick {
			get {
				if (_menuItemClick == null) {
					_menuItemClick = new ComponentAjaxEvent(this);
				}
				return _menuItemClick;
			}
		}

		/// <exclude/>
		[ListenerArgument(0, "el", typeof(MultiLevelTabs), "this")]
		[ListenerArgument(1, "e", typeof(EventArgs), "")]
		[ListenerArgument(2, "linkId", typeof(String), "linkId")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent LinkClick {
			get {
				if (_linkClick == null) {
					_linkClick = new ComponentAjaxEvent(this);
				}
				return _linkClick;
			}
		}

		#endregion

		#region Methods: Protected

		/// <exclude/>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Runs after the base class has seen the name. Each matching key steps into the nested
			// object with ReadInto, lets the event read its own values, then ReadOut returns to
			// the parent level. Reading through the property getter creates the event if needed;
			// names matching none of the four keys are left to the base call.
			switch (reader.CurrentName) {
				case TabChangePropertyName:
					reader.ReadInto();
					TabChange.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case MenuItemClickPropertyName:
					reader.ReadInto();
					MenuItemClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case LinkClickPropertyName:
					reader.ReadInto();
					LinkClick.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case BeforeTabChangePropertyName:
					reader.ReadInto();
					BeforeTabChange.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <exclude/>
		protected override void CompleteApplyingMetaDataValues() {
			// After all values are applied, sets ParentAjaxEvents on each of the four keyed events
			// that exists; FirstLevelTabChange is not included.
			base.CompleteApplyingMetaDataValues();
			if (_tabChange != null) {
				_tabChange.ParentAjaxEvents = this;
			}
			if (_menuItemClick != null) {
				_menuItemClick.ParentAjaxEvents = this;
			}
			if (_beforeTabChange != null) {
				_beforeTabChange.ParentAjaxEvents = this;
			}
			if (_linkClick != null) {
				_linkClick.ParentAjaxEvents = this;
			}
		}
		
		#endregion

		#region Methods: Public
		
		/// <exclude/>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Checking IsDefault goes through the getter, so after this method all five fields are
			// non-null, and a later WriteMetaData writes an object for each of the four keyed
			// events even when it holds only defaults.
			if(!BeforeTabChange.IsDefault){
				// The argument names match the ListenerArgument names declared on each property.
				BeforeTabChange.ArgumentList.AddRange(new[] { "el", "newTab", "currentTab" });
				var converter = new AjaxEventJsonConverter { EventName = "BeforeTabChange" };
				// Written under the lower-case client event name; the converter's EventName is the
				// server-side name, and ConfigOwner is passed here while the owner argument goes
				// only to the base call.
				writer.WriteValue("beforetabchange", converter, BeforeTabChange, null, ConfigOwner);
			}
			if(!TabChange.IsDefault){
				TabChange.ArgumentList.AddRange(new[] { "el", "tab", "tag" });
				var converter = new AjaxEventJsonConverter { EventName = "TabChange" };
				writer.WriteValue("tabchange", converter, TabChange, null, ConfigOwner);
			}
			if(!FirstLevelTabChange.IsDefault){
				FirstLevelTabChange.ArgumentList.AddRange(new[] { "el", "tab", "tag" });
				var converter = new AjaxEventJsonConverter { EventName = "FirstLevelTabChange" };
				writer.WriteValue("firstleveltabchange", converter, FirstLevelTabChange, null, ConfigOwner);
			}
			if(!MenuItemClick.IsDefault){
				MenuItemClick.ArgumentList.AddRange(new[] { "el", "tab", "tag" });
				var converter = new AjaxEventJsonConverter { EventName = "MenuItemClick" };
				// For this event and LinkClick the client names differ from the property names:
				// itemclick and toollinkclick.
				writer.WriteValue("itemclick", converter, MenuItemClick, null, ConfigOwner);
			}
			if(!LinkClick.IsDefault){
				LinkClick.ArgumentList.AddRange(new[] { "el", "e", "linkId" });
				var converter = new AjaxEventJsonConverter { EventName = "LinkClick" };
				writer.WriteValue("toollinkclick", converter, LinkClick, null, ConfigOwner);
			}
		}

		/// <exclude/>
		public override Object Clone() {
			// Goes through the copy constructor, so the clone carries the base state plus the
			// created events that constructor copies.
			return new MultiLevelTabsAjaxEvents(this);
		}

		/// <exclude/>
		public override void WriteMetaData(DataWriter writer) {
			// Each created event is wrapped in an object named by its key; the order here need not
			// match reading, since ApplyMetaDataValue dispatches on the name.
			base.WriteMetaData(writer);
			if (_tabChange != null) {
				writer.WriteStartObject(TabChangePropertyName);
				_tabChange.WriteMetaData(writer);
				writer.WriteFinishObject();
			}

			if (_menuItemClick != null) {
				writer.WriteStartObject(MenuItemClickPropertyName);
				_menuItemClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_beforeTabChange != null) {
				writer.WriteStartObject(BeforeTabChangePropertyName);
				_beforeTabChange.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_linkClick != null) {
				writer.WriteStartObject(LinkClickPropertyName);
				_linkClick.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion
}
