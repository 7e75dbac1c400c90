/*
 * Stores four posted values as one space-separated string in view state and sends it to the client
 * as "value" in the control's initial config. Ajax event handlers are read from metadata under
 * either of two keys but are written back only under the newer key. The copy constructor makes its
 * own copy of the source's ajax event container, and Clone relies on it.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.UI.WebControls.Utilities.Json;

	#region Class: DimensionEdit

	/// <summary>
	/// Represents control that can be used to enter values of four integers.
	/// </summary>
	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[InstanceOf(ClassName = "Norlelia.DimensionEdit")]
	[DesignModeClass(DefProperty = "Caption", UsageType = DesignModeUsageType.ServerClient)]
	[DesignModeProperty(Name = "Caption", Position = 2, FormatType = DesignModePropertyScriptFormatType.StringConstant,
		UsageType = DesignModeUsageType.Server, ForeignPackageEditMode = ForeignPackageEditMode.OwnerPackageOnly)]
	[DesignModeProperty(Name = "CaptionPosition", Position = 6, UsageType = DesignModeUsageType.Server,
		DefValue = CaptionPosition.Left)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", Position = 7, UsageType = DesignModeUsageType.ServerClient)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.ServerClient, Position = 3)]
	[DesignModeProperty(Name = "CaptionNumber", Position = 4, UsageType = DesignModeUsageType.ServerClient)]
	[DesignModeProperty(Name = "AlignedByCaption", Position = 8, UsageType = DesignModeUsageType.ServerClient)]
	[DesignModeProperty(Name = "Margins", Position = 9, UsageType = DesignModeUsageType.ServerClient)]
	[DesignModeProperty(Name = "DataSource", Position = 11, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "ColumnUId", Position = 12, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Enabled", Position = 14, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Hidden", Position = 15, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Required", Position = 16, UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "AllowEmpty", Position = 17, UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Advanced, MetaPropertyName = AjaxEventsPropertyName)]
	public class DimensionEdit : CompositeLayoutControl
	{

		#region Constants: Private
		
		// Kept only so that older metadata can still be read; WriteMetaData emits
		// AjaxEventsPropertyName.
		private const string AjaxEventsPropertyNameOld = "DO1";
		private const string AjaxEventsPropertyName = "AR1";
		
		#endregion
		
		#region Fields: Private

		private CompositeLayoutControlAjaxEvents _ajaxEvents;

		#endregion
		
		#region Constructors: Public

		// Only the parameterless constructor adds this string list entry; the copy constructor
		// does not add it itself.
		public DimensionEdit() {
			StringLists.Add("Norlelia.UI.WebControls.NumberEdit");
		}

		public DimensionEdit(DimensionEdit source) : base(source) {
			// The events are copied only when the source had created them, so a copy of an
			// untouched control builds its own container lazily.
			if (source._ajaxEvents != null) {
				AjaxEvents = new CompositeLayoutControlAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets client side component type.
		/// </summary>
		public override string XTypeName {
			get {
				return "dimensionedit";
			}
		}

		/// <summary>
		/// Gets control ajax client side events container.
		/// </summary>
		[ViewStateMemberAttribute]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true), Description("Server-side Ajax EventHandlers")]
		public virtual CompositeLayoutControlAjaxEvents AjaxEvents {
			get {
				// The container is created on first access and bound to this control. If view
				// state tracking is already on, tracking is started on the new container so its
				// later changes are saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new CompositeLayoutControlAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				// Used by the copy constructor: the copied container is re-parented and its owners
				// re-initialized to this instance, and tracking follows the same rule as the
				// getter.
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
			}
		}

		public string Value {
			get {
				// Never null: an unset value reads as an empty string.
				return (string)ViewState["Value"] ?? string.Empty;
			}
			set {
				ViewState["Value"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own properties first; here only the ajax events key is
			// handled, and ReadInto/ReadOut enter and leave the nested object so the reader
			// resumes at the parent level.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
				case AjaxEventsPropertyNameOld:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}
		
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			// The four inputs are posted under the control's ClientID with these suffixes.
			var firstValue = postCollection[ClientID + "_firstValue"];
			var secondValue = postCollection[ClientID + "_secondValue"];
			var thirdValue = postCollection[ClientID + "_thirdValue"];
			var fourthValue = postCollection[ClientID + "_fourthValue"];
			// If none of the four fields was posted, nothing changes and no change is reported.
			if (firstValue == null && secondValue == null && thirdValue == null && fourthValue == null) {
				return false;
			}
			// A missing field becomes an empty slot. For example, "10", "20", null and "5" give
			// "10 20  5" with a double space.
			var newValue = string.Format("{0} {1} {2} {3}", firstValue, secondValue, thirdValue, fourthValue);
			if (Value != newValue) {
				ViewState.Suspend();
				Value = newValue;
				ViewState.Resume();
				// True is returned only when the combined string differs from the stored one.
				return true;
			}
			return false;
		}
	
		#endregion

		#region Methods: Public
		
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// Written after the base config, so "value" follows the base entries.
			writer.WriteValue("value", Value);
		}
		
		public override object Clone() {
			return new DimensionEdit(this);
		}
		
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// With this getter the value is never null, so an ajax events object is written every
			// time, and an empty container is created if none existed.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}

	#endregion
}
