/*
 * Server-side two-state edit control that renders as a client component of type "checkbox" and
 * adds Ajax event handlers, a server CheckedChanged event and postback handling to CheckBoxBase.
 * On a postback, LoadPostData reads the submitted string under UniqueName and updates Checked, and
 * RaisePostBackEvent raises CheckedChanged. When AutoPostBack is on, the client "check" event is
 * bound to the postback function before client init. The AjaxEvents collection is created lazily,
 * copied with the control and stored in metadata as a nested object under one key.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Web.Configuration;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Designer)]
	[DesignModeClass(DefProperty = "Caption",
		UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Image",
		UsageType = DesignModeUsageType.Client)]
	[InstanceOf(ClassName = "Norlelia.CheckBox")]
	[DefaultProperty("Caption")]
	[DefaultEvent("CheckedChanged")]
	[ValidationProperty("Caption")]
	[ControlValueProperty("Checked")]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[SupportsEventValidation]
	[Description("Single Boolean Edit control. Can be used as a direct replacement for traditional Checkbox controls.")]
	[DesignModeProperty(Name = "Caption",
		Position = 2,
		UsageType = DesignModeUsageType.Server,
		FormatType = DesignModePropertyScriptFormatType.Common,
		ForeignPackageEditMode = ForeignPackageEditMode.NotEditable
		)]
	[DesignModeProperty(Name = "ColumnUId",
		Position = 13,
		UsageType = DesignModeUsageType.Server,
		Group = DesignModePropertyGroup.DATA
		)]
	[DesignModeProperty(Name = "Width",
		Position = 6,
		UsageType = DesignModeUsageType.Server,
		DefValue = "75"
		)]
	[DesignModeProperty(Name = "DataSource",
		Position = 12,
		UsageType = DesignModeUsageType.Server,
		Group = DesignModePropertyGroup.DATA
		)]
	[DesignModeProperty(Name = "CaptionColor",
		Position = 3,
		UsageType = DesignModeUsageType.Designer
		)]
	[DesignModeProperty(Name = "CaptionNumber",
		Position = 5,
		UsageType = DesignModeUsageType.Designer
		)]
	[DesignModeProperty(Name = "CaptionPosition",
		Position = 7,
		UsageType = DesignModeUsageType.Server
		)]
	[DesignModeProperty(Name = "CaptionVerticalAlign",
		Position = 8,
		UsageType = DesignModeUsageType.Designer
		)]
	[DesignModeProperty(Name = "AlignedByCaption",
		Position = 9,
		UsageType = DesignModeUsageType.Designer
		)]
	[DesignModeProperty(Name = "Margins",
		Position = 10,
		UsageType = DesignModeUsageType.Designer
		)]
	[DesignModeProperty(Name = "Enabled",
		Position = 14,
		UsageType = DesignModeUsageType.Server
		)]
	[DesignModeProperty(Name = "Hidden",
		Position = 15,
		UsageType = DesignModeUsageType.Server
		)]
	[DesignModeProperty(Name = "AjaxEvents",
		UsageType = DesignModeUsageType.Client,
		MetaPropertyName = AjaxEventsPropertyName)
	]
	public class CheckBox : CheckBoxBase, IPostBackEventHandler, ICheckBoxControl
	{
		#region Constants: Private

		// Metadata key used by the class attribute, ApplyMetaDataValue and WriteMetaData; all
		// three must agree for the Ajax events to round-trip.
		private const string AjaxEventsPropertyName = "DN1";

		#endregion

		#region Fields: Private

		private CheckBoxAjaxEvents _ajaxEvents;

		// Static key into each instance's Events list, so every CheckBox stores its CheckedChanged
		// handlers under the same key without a delegate field per instance.
		private static readonly object _eventCheckedChanged = new object();

		#endregion

		#region Constructors: Public

		public CheckBox() {}

		// Copies the Ajax handlers only when the source had created them; otherwise the copy
		// creates its own on first access.
		public CheckBox(CheckBox source)
			: base(source) {
			if (source._ajaxEvents != null) {
				AjaxEvents = new CheckBoxAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName
		{
			get { return "checkbox"; }
		}

		[NotifyParentProperty(true)]
		[Description("Server-side Ajax EventHandlers")]
		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public CheckBoxAjaxEvents AjaxEvents
		{
			// Creates the collection on first read and binds it to this control. If view state is
			// already being tracked, tracking starts on the collection too, so later changes are
			// saved.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new CheckBoxAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor; points the assigned collection at this control and
			// repeats the owner and tracking setup the getter does.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		#region Events

		[Description("Fires when the Checked property has been changed")]
		public event EventHandler CheckedChanged
		{
			add { Events.AddHandler(_eventCheckedChanged, value); }
			remove { Events.RemoveHandler(_eventCheckedChanged, value); }
		}

		#endregion

		#region Methods: Protected

		protected virtual void OnCheckedChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[_eventCheckedChanged];
			if (handler != null) {
				handler(this, e);
			}
		}

		#endregion

		#region Methods: Protected

		// The base class handles its own keys first; this switch only steps into the nested Ajax
		// events object, lets the collection read its entries, and steps back out.
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					return;
			}
		}

		protected override void OnBeforeClientInit(Observable sender)
		{
			// Only with AutoPostBack is the client "check" event bound to a function built from
			// PostBackFunction.
			if (AutoPostBack) {
				On("check", new JFunction(PostBackFunction));
			}
		}

		protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// The value is read by UniqueName, not postDataKey. A missing or empty value leaves
			// Checked unchanged and reports no change.
			string postedDataStr = postCollection[UniqueName];
			if (String.IsNullOrEmpty(postedDataStr)) {
				return false;
			}
			bool postedData;
			// A value that is neither "true" nor "false" counts as checked. For example, "on"
			// gives true and "False" gives false.
			var isValid = Boolean.TryParse(postedDataStr, out postedData);
			if (!isValid) {
				postedData = true;
			}
			// When the posted value matches, no change is reported; for example, posted "true"
			// with Checked already true does nothing.
			if (Checked == postedData) {
				return false;
			}
			// The assignment runs between Suspend and Resume, with Resume in finally so a throwing
			// setter can't leave view state suspended; returning true reports the change.
			try {
				ViewState.Suspend();
				Checked = postedData;
			} finally {
				ViewState.Resume();
			}
			return true;
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
		}

		public override object Clone()
		{
			return new CheckBox(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// Reading AjaxEvents creates the collection if needed, so the nested object is written
			// on every call under the key ApplyMetaDataValue reads.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

		#region IPostBackEventHandler: Methods

		// Ignores the argument and raises CheckedChanged with empty arguments.
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			OnCheckedChanged(EventArgs.Empty);
		}

		#endregion
	}
}
