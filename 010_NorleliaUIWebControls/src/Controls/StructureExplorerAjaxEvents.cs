/*
 * Declares the AJAX events that a structure explorer web control exposes, and writes them into the
 * control's client configuration. Each event is a ComponentAjaxEvent that is created on first read
 * with a load mask enabled. WriteInitialConfig writes the base configuration first. It then
 * handles each event that is not in its default state: it appends the event's argument names, in
 * the same order as its ListenerArgument attributes, and writes the event under a lowercase key.
 * Each event is serialized through an AjaxEventJsonConverter named after that event.
 */
namespace Norlelia.UI.WebControls.Controls {
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Norlelia.UI.WebControls.Utilities.Json;


	/// <summary>
	/// Carries the meta path of the selected structure tree item and a back-relation flag; deriving
	/// from CancelEventArgs lets a handler set Cancel.
	/// </summary>
	public class StructureExplorerEventArgs : CancelEventArgs {
		public string StructureTreeSelectedItemMetaPath { get; set; }
		public bool IsPartOfBackRelation { get; set; }
	}

	public class StructureExplorerAjaxEvents : ComponentBaseAjaxEvents {

		/// <summary>
		/// Every event created below is given this instance as its owner.
		/// </summary>
		public StructureExplorerAjaxEvents(WebControl parentControl) : base(parentControl) {
		}
	
		private ComponentAjaxEvent _editComplete;

		[ListenerArgument(0, "itemsInfo", typeof(string))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent EditComplete {
			get {
				if (_editComplete == null) {
					_editComplete = new ComponentAjaxEvent(this) {
						ShowLoadMask = true
					};
					// The parameter is added only inside the null check, so repeated reads of the
					// property never add a second itemsInfo parameter.
					_editComplete.ExtraParameters.Add(new Parameter("itemsInfo", "itemsInfo", ParameterMode.Raw));
				}
				return _editComplete;
			}
		}

		private ComponentAjaxEvent _updateStructureItems;

		[ListenerArgument(0, "isShowSystemColumns", typeof(bool))]
		[ListenerArgument(1, "nodeAttributes", typeof(string))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent UpdateStructureItems {
			get {
				// Created on first read like the other events, but without extra parameters; its
				// two listener arguments reach the event only through the argument list built in
				// WriteInitialConfig.
				return _updateStructureItems ?? (_updateStructureItems = new ComponentAjaxEvent(this) {
					ShowLoadMask = true
				});
			}
		}

		private ComponentAjaxEvent _updateStructureTree;

		[ListenerArgument(0, "checked", typeof(bool))]
		[ListenerArgument(1, "rootschemauid", typeof(string))]
		[ListenerArgument(2, "rootschemakind", typeof(int))]
		[ListenerArgument(3, "selecteditem", typeof(string))]
		[ListenerArgument(4, "needreload", typeof(bool))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent UpdateStructureTree {
			get {
				if (_updateStructureTree == null) {
					_updateStructureTree = new ComponentAjaxEvent(this);
					// Only the first of the five listener arguments is also registered as an extra
					// parameter; the rest are named solely in the argument list.
					_updateStructureTree.ExtraParameters.Add(new Parameter("checked", "checked", ParameterMode.Raw));
					_updateStructureTree.ShowLoadMask = true;
				}
				return _updateStructureTree;
			}
		}

		private ComponentAjaxEvent _editColumnButtonClick;

		[ListenerArgument(0, "itemStoreKey", typeof(string))]
		[ListenerArgument(1, "serializedItem", typeof(string))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent EditColumnButtonClick {
			get {
				return _editColumnButtonClick ?? (_editColumnButtonClick = new ComponentAjaxEvent(this) {
					ShowLoadMask = true
				});
			}
		}

	

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// The base configuration is written before any of these event keys.
			base.WriteInitialConfig(writer, owner);
			// An event left in its default state adds neither argument names nor a config key, so
			// unused events stay out of the client configuration.
			if (!EditComplete.IsDefault) {
				EditComplete.ArgumentList.AddRange(new string[] {
					"itemsInfo"
				});		
				AjaxEventJsonConverter eventJSONConverter = new AjaxEventJsonConverter() {
					EventName = "EditComplete"
				};
				// The config key is lowercase, while EventName keeps the property's casing.
				writer.WriteValue("editcomplete",  eventJSONConverter, this.EditComplete, null, this.ConfigOwner);
			}
			if (!this.UpdateStructureItems.IsDefault) {
				this.UpdateStructureItems.ArgumentList.AddRange(new string[] {
					"isShowSystemColumns",
					"nodeAttributes"
				});
				AjaxEventJsonConverter eventJSONConverter = new AjaxEventJsonConverter() {
					EventName = "UpdateStructureItems"
				};
				writer.WriteValue("updatestructureitems", eventJSONConverter, this.UpdateStructureItems, null, this.ConfigOwner);
			}
			if (!this.UpdateStructureTree.IsDefault) {
				this.UpdateStructureTree.ArgumentList.AddRange(new string[] {
					"checked",
					"rootschemauid",
					"rootschemakind",
					"selecteditem",
					"needreload"
				});
				AjaxEventJsonConverter eventJSONConverter = new AjaxEventJsonConverter() {
					EventName = "UpdateStructureTree"
				};
				writer.WriteValue("updatestructuretree", eventJSONConverter, this.UpdateStructureTree, null, this.ConfigOwner);
			}
			// The argument list for this event is built in the same way as for the three events
			// above.
			if (!this.EditColumnButtonClick.IsDefault) {
				this.EditColumnButtonClick.ArgumentList.AddRange(new string[]{
					"itemStoreKey",
					"serializedItem"
				});
				AjaxEventJsonConverter eventJSONConverter = new AjaxEventJsonConverter() {
					EventName = "EditColumnButtonClick"
				};
				writer.WriteValue("editcolumnbuttonclick", eventJSONConverter, this.EditColumnButtonClick, null, this.ConfigOwner);
			}
		}
	}
}
