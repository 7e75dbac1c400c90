/*
 * Extends the field AJAX event set with a Check event that fires when the checked state changes.
 * The event object is created lazily and is linked back to this set through ParentAjaxEvents after
 * copying and after metadata loading. It is stored in metadata under the key CZ1. It goes into the
 * client config as "check" only when it is not in its default state.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	[DesignModeClass(DefEvent = "Check")]
	[DesignModeEvent(Name = "Focus", UsageType = DesignModeUsageType.Hidden)]
	[DesignModeEvent(Name = "Blur", UsageType = DesignModeUsageType.Hidden)]
	[DesignModeEvent(Name = "Check", MetaPropertyName = CheckPropertyName, Group = "Action",
		Position = 1, UsageType = DesignModeUsageType.Custom)]
	public class CheckBoxAjaxEvents : FieldAjaxEvents
	{
		private const string CheckPropertyName = "CZ1";

		#region Constructors: Public
		
		public CheckBoxAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		/// <summary>
		/// Copies Check only if the source created it, and links the copy to this set rather than
		/// to the source.
		/// </summary>
		public CheckBoxAjaxEvents(CheckBoxAjaxEvents source) : base(source) {
			if (source._check != null) {
				_check = new ComponentAjaxEvent(source.Check);
				_check.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public
		
		private ComponentAjaxEvent _check;
		
		[ListenerArgument(0, "el", typeof(CheckBox), "this")]
		[ListenerArgument(1, "checked", typeof(Boolean), "The new checked value")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Fires when the Boolean Edit Control is checked or unchecked.")]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent Check {
			get {
				return _check ?? (_check = new ComponentAjaxEvent(this));
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// CZ1 is a nested object: the reader steps in, the event reads itself, and the reader
		/// steps out.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CheckPropertyName:
					reader.ReadInto();
					Check.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Once all values are applied, the event created during reading is linked back to this set
		/// as its ParentAjaxEvents.
		/// </summary>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			if (_check != null) {
				_check.ParentAjaxEvents = this;
			}
		}		
		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!(Check.IsDefault)) {
				// The argument names follow the ListenerArgument attributes on Check, in order:
				// el, then checked.
				Check.ArgumentList.AddRange(new [] {"el", "checked"});
				var converter = new AjaxEventJsonConverter {
					EventName = "Check"
				};
				writer.WriteValue("check", converter, Check, null, ConfigOwner);
			}
		}


		public override object Clone() {
			return new CheckBoxAjaxEvents(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Reads the field rather than Check, so writing metadata never creates an empty event;
			// nothing is written if the event was never created.
			if (_check != null) {
				writer.WriteStartObject(CheckPropertyName);
				_check.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		
		#endregion
	}
}
