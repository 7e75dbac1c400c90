/*
 * Server-side button control, sent to the client as the "tsbutton" xtype, that adds a close result
 * and a set of button AJAX events to ButtonBase. CloseResult is kept in ViewState, while
 * AjaxEvents is created on first access and bound to this button. Both go through the metadata
 * reader and writer under the short keys AP1 and AP2. CloseResult is also written into the client
 * config as closeResult.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	[DesignModeClass(DefNamePrefix = "Button", UsageType = DesignModeUsageType.Custom)]
	[DesignModeProperty(Name = "AjaxEvents", MetaPropertyName = AjaxEventsPropertyName,
		UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CloseResult", Group = "Behaviour", Position = 13, MetaPropertyName = "AP1",
		DefValue = CloseResult.None, UsageType = DesignModeUsageType.Server)]
	[DefaultEvent("Click")]
	[DefaultProperty("Caption")]
	[InstanceOf(ClassName = "Norlelia.Button")]
	public class Button : ButtonBase
	{
		#region Fields

		/// <summary>
		/// Value that CloseResult reports when ViewState holds nothing; it is also the default
		/// handed to the metadata and config writers and the baseline the copy constructor compares
		/// against.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
		   Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected CloseResult _defaultCloseResult;
		private static readonly Collection<string> _captionDependences = new Collection<string> { "Name", "Caption" };

		private ButtonAjaxEvents _ajaxEvents;

		private const string CloseResultPropertyName = "AP1";
		private const string AjaxEventsPropertyName = "AP2";

		#endregion

		#region Constructors: Public
		
		public Button() {
		}

		/// <summary>
		/// Copies only two things on top of ButtonBase: CloseResult, which is skipped when it
		/// equals the default so nothing extra lands in ViewState, and a deep copy of the source's
		/// events, taken only if the source had already created them.
		/// </summary>
		public Button(Button source) : base(source) {
			// Copy NotifyParentProperty(true) properties.
			if (source.CloseResult != _defaultCloseResult) {
				CloseResult = source.CloseResult;
			}
			if (source._ajaxEvents != null) {
				AjaxEvents = new ButtonAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get { return "tsbutton"; }
		}

		public override Collection<string> CaptionDependences {
			get { return _captionDependences; }
		}

		[NotifyParentProperty(true)]
		[DefaultValue(CloseResult.None)]
		public CloseResult CloseResult {
			get {
				var value = ViewState["CloseResult"];
				return ((value == null)) ? _defaultCloseResult : ((CloseResult)value);
			}
			set {
				ViewState["CloseResult"] = value;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ViewStateMember]
		public ButtonAjaxEvents AjaxEvents {
			// The event set is created lazily and bound to this button; if ViewState tracking has
			// already started, the new object starts tracking too, so later changes to it are
			// saved.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new ButtonAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Used by the copy constructor: rebinding ParentControl and the owners makes the
			// copied event set point at the new button instead of the source.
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

		#region Methods: Protected

		/// <summary>
		/// The base class handles shared keys first. AP2 holds a nested object, so the reader steps
		/// into it, lets the event set read its own entries, and steps back out. Other names are
		/// ignored here.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CloseResultPropertyName:
					CloseResult = reader.GetEnumValue<CloseResult>();
					break;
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
		#endregion


		#region Methods: Public
		
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("closeResult", CloseResult, _defaultCloseResult);
		}

		public override object Clone() {
			return new Button(this);
		}

		/// <summary>
		/// Writes AP2 as a nested object, the counterpart of the ReadInto/ReadOut pairing in
		/// ApplyMetaDataValue.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(CloseResultPropertyName, CloseResult, _defaultCloseResult);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		
		#endregion
	}
} 
