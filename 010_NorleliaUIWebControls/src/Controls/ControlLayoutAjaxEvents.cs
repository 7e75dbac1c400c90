/*
 * Holds the five client events of a control layout as ComponentAjaxEvent objects: before and after
 * moving a control, dropping items, and before and after selecting a control. Each event is
 * created lazily on the first read of its property. Each event points back to this container
 * through ParentAjaxEvents, and the copy constructor and CompleteApplyingMetaDataValues set that
 * link again. Only ControlMove, ItemsDrop and ControlSelect round-trip through metadata, each as a
 * nested object under a short key. WriteInitialConfig emits only non-default events into the
 * client config, each with its listener argument names.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// The MetaPropertyName values here match the private key constants below, so the design-mode
	/// event and the metadata reader and writer use the same key for each event.
	/// </summary>
	[DesignModeEvent(Name = "ControlSelect", UsageType = DesignModeUsageType.Runtime, Group = "Action",
		MetaPropertyName = "DB3")]
	[DesignModeEvent(Name = "ControlMove", UsageType = DesignModeUsageType.Runtime, Group = "Action",
		MetaPropertyName = "DB1")]
	[DesignModeEvent(Name = "ItemsDrop", UsageType = DesignModeUsageType.Runtime, Group = "Action",
		MetaPropertyName = "DB2")]
	public class ControlLayoutAjaxEvents : ContainerAjaxEvents
	{
		#region Constants: private

		/// <summary>
		/// Keys for the nested metadata objects; both WriteMetaData and ApplyMetaDataValue switch
		/// on these, so changing one stops earlier written metadata from being read into that
		/// event.
		/// </summary>
		private const string ControlMovePropertyName = "DB1";
		private const string ItemsDropPropertyName = "DB2";
		private const string ControlSelectPropertyName = "DB3";

		#endregion

		#region Fields: private

		/// <summary>
		/// Backing fields stay null until a property getter or a metadata read creates them;
		/// WriteMetaData, CompleteApplyingMetaDataValues and the copy constructor test these fields
		/// so that events never touched are skipped.
		/// </summary>
		private ComponentAjaxEvent _beforeControlMove;
		private ComponentAjaxEvent _controlMove;
		private ComponentAjaxEvent _itemsDrop;
		private ComponentAjaxEvent _beforeControlSelect;
		private ComponentAjaxEvent _controlSelect;

		#endregion

		#region Constructors: public

		public ControlLayoutAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// Copies only the events that exist in the source, and points each copy at this instance
		/// so it does not stay attached to the source container; events left null are created
		/// lazily later, as in a fresh instance.
		/// </summary>
		public ControlLayoutAjaxEvents(ControlLayoutAjaxEvents source) : base(source) {
			if (source._beforeControlMove != null) {
				_beforeControlMove = new ComponentAjaxEvent(source.BeforeControlMove);
				_beforeControlMove.ParentAjaxEvents = this;
			}

			if (source._controlMove != null) {
				_controlMove = new ComponentAjaxEvent(source.ControlMove);
				_controlMove.ParentAjaxEvents = this;
			}

			if (source._itemsDrop != null) {
				_itemsDrop = new ComponentAjaxEvent(source.ItemsDrop);
				_itemsDrop.ParentAjaxEvents = this;
			}

			if (source._beforeControlSelect != null) {
				_beforeControlSelect = new ComponentAjaxEvent(source.BeforeControlSelect);
				_beforeControlSelect.ParentAjaxEvents = this;
			}

			if (source._controlSelect != null) {
				_controlSelect = new ComponentAjaxEvent(source.ControlSelect);
				_controlSelect.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: public

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "controlLayoutId", typeof(string), "ControlLayout id.")]
		[ListenerArgument(1, "controlId", typeof(string), "Control id.")]
		[ListenerArgument(2, "position", typeof(int), "Position.")]
		[ListenerArgument(3, "targetControlId", typeof(string), "targetControlId")]
		[ListenerArgument(4, "movePosition", typeof(string), "movePosition")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeControlMove
		{
			// Creating the event on first read means that even a check such as IsDefault through
			// this property materialises it; code that must not create the event reads the field
			// instead.
			get
			{
				if (_beforeControlMove == null)
				{
					_beforeControlMove = new ComponentAjaxEvent(this);
				}
				return _beforeControlMove;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "controlLayoutId", typeof(string), "ControlLayout id.")]
		[ListenerArgument(1, "controlId", typeof(string), "Control id.")]
		[ListenerArgument(2, "position", typeof(int), "Position.")]
		[ListenerArgument(3, "targetControlId", typeof(string), "targetControlId")]
		[ListenerArgument(4, "movePosition", typeof(string), "movePosition")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent ControlMove
		{
			get
			{
				if (_controlMove == null)
				{
					_controlMove = new ComponentAjaxEvent(this);
				}
				return _controlMove;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "controlLayoutId", typeof(string), "ControlLayout id.")]
		[ListenerArgument(1, "data", typeof(string), "Dropped data."), ListenerArgument(2, "position", typeof(int), "Dropped position")]
		[ListenerArgument(3, "targetControlId", typeof(string), "targetControlId")]
		[ListenerArgument(4, "movePosition", typeof(string), "movePosition")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent ItemsDrop
		{
			get
			{
				if (_itemsDrop == null)
				{
					_itemsDrop = new ComponentAjaxEvent(this);
				}
				return _itemsDrop;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "controlLayoutId", typeof(string), "ControlLayout id.")]
		[ListenerArgument(1, "controlId", typeof(string), "Control id.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeControlSelect {
			get {
				if (_beforeControlSelect == null) {
					_beforeControlSelect = new ComponentAjaxEvent(this);
				}
				return _beforeControlSelect;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ListenerArgument(0, "controlLayoutId", typeof(string), "ControlLayout id.")]
		[ListenerArgument(1, "controlId", typeof(string), "Control id.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent ControlSelect {
			get {
				if (_controlSelect == null) {
					_controlSelect = new ComponentAjaxEvent(this);
				}
				return _controlSelect;
			}
		}

		#endregion

		#region Methods: protected

		/// <summary>
		/// Called for each metadata member after the base class has handled it; only the three
		/// keyed events are recognised and other names pass through untouched. ReadInto and ReadOut
		/// bracket the nested object that WriteMetaData opened, and reading through the property
		/// creates the event, owned by this container, if it was still null.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ControlMovePropertyName:
					reader.ReadInto();
					ControlMove.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ItemsDropPropertyName:
					reader.ReadInto();
					ItemsDrop.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ControlSelectPropertyName:
					reader.ReadInto();
					ControlSelect.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Runs after all values have been applied and sets ParentAjaxEvents again on the three
		/// events that metadata can populate, so each ends up attached to this container after
		/// reading; the Before events cannot come from metadata and are not touched.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			if (_controlMove != null) {
				_controlMove.ParentAjaxEvents = this;
			}
			if (_itemsDrop != null) {
				_itemsDrop.ParentAjaxEvents = this;
			}
			if (_controlSelect != null) {
				_controlSelect.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: public

		/// <summary>
		/// Writes each event whose IsDefault is false under a lowercase client key, using an
		/// AjaxEventJsonConverter named after the event. Because the checks go through the
		/// properties, every event still null is created here.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer,
				IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!BeforeControlMove.IsDefault) {
				// The argument names are appended in the same order as the ListenerArgument
				// indices on the property; for example, position is third (index 2), so the client
				// handler receives its values in that order.
				BeforeControlMove.ArgumentList.AddRange(new[] {
					"controlLayoutId", "controlId", "position", "targetControlId", "movePosition" });
				var converter = new AjaxEventJsonConverter {
					EventName = "BeforeControlMove"
				};
				writer.WriteValue("beforecontrolmove", converter, BeforeControlMove,
					ConfigOwner: ConfigOwner);
			}
			if (!ControlMove.IsDefault) {
				ControlMove.ArgumentList.AddRange(new[] {
					"controlLayoutId", "controlId", "position", "targetControlId", "movePosition" });
				var converter = new AjaxEventJsonConverter {
					EventName = "ControlMove"
				};
				writer.WriteValue("controlmove", converter, ControlMove,
					ConfigOwner: ConfigOwner);
			}
			if (!ItemsDrop.IsDefault) {
				// ItemsDrop passes the dropped data in second place, where the move events pass
				// controlId.
				ItemsDrop.ArgumentList.AddRange(new[] {
					"controlLayoutId", "data", "position", "targetControlId", "movePosition" });
				var converter = new AjaxEventJsonConverter {
					EventName = "ItemsDrop"
				};
				writer.WriteValue("itemsdrop", converter, ItemsDrop,
					ConfigOwner: ConfigOwner);
			}
			if (!BeforeControlSelect.IsDefault) {
				// The select events carry only the layout id and the control id.
				BeforeControlSelect.ArgumentList.AddRange(new[] { "controlLayoutId", "controlId" });
				var converter = new AjaxEventJsonConverter {
					EventName = "BeforeControlSelect"
				};
				writer.WriteValue("beforecontrolselect", converter, BeforeControlSelect,
					ConfigOwner: ConfigOwner);
			}
			if (!ControlSelect.IsDefault) {
				ControlSelect.ArgumentList.AddRange(new[] { "controlLayoutId", "controlId" });
				var converter = new AjaxEventJsonConverter {
					EventName = "ControlSelect"
				};
				writer.WriteValue("controlselect", converter, ControlSelect,
					ConfigOwner: ConfigOwner);
			}
		}

		/// <summary>
		/// Clone goes through the copy constructor, so the clone gets its own event objects rather
		/// than sharing those of the source.
		/// </summary>
		public override object Clone() {
			return new ControlLayoutAjaxEvents(this);
		}

		/// <summary>
		/// Reads the backing fields, not the properties, so events never touched are not created
		/// and write nothing. Each present event becomes a nested object under its key, which
		/// ApplyMetaDataValue reads back. BeforeControlMove and BeforeControlSelect have no key and
		/// are not written.
		/// </summary>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			if (_controlMove != null)
			{
				writer.WriteStartObject(ControlMovePropertyName);
				_controlMove.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_itemsDrop != null)
			{
				writer.WriteStartObject(ItemsDropPropertyName);
				_itemsDrop.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_controlSelect != null)
			{
				writer.WriteStartObject(ControlSelectPropertyName);
				_controlSelect.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		#endregion
	}
}
