/*
 * Defines a layout panel that adds to its base a lazily created AJAX event collection, which is
 * read from metadata under the name "DH1" and written back only once it exists, and that restores
 * a collapsed flag from profile data. ControlLayoutConfigProxy turns align, margin and padding
 * strings into a small JSON object, leaving out values equal to their defaults.
 * ControlLayoutConfigProxyJsonConverter writes that JSON unchanged under its PropertyName.
 * ExtendedJsonConverter gives such converters that PropertyName and an Owner, plus helpers to find
 * the owning Control and to read a single InstanceOfAttribute.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Import

	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Common;
	using Core;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: ControlLayout

	/// <summary>
	/// Defines a layout panel within owner container.
	/// </summary>
	[DesignModeClass(UsageType = DesignModeUsageType.ServerAndClient, DefCaptionPrefix = "")]
	[DesignModeProperty(Name
		= "StartNewAlignGroup", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "Caption",
		UsageType = DesignModeUsageType.ServerAndClient, ForeignPackageEditMode = ForeignPackageEditMode.Enable)]
	[DesignModeProperty(Name = "CaptionColor", Position = 3,
		UsageType = DesignModeUsageType.ServerOnly)]
	[DesignModeProperty(Name = "HelpContextId",
		UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "Enabled",
		UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "Hidden",
		UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "AjaxEvents",
		UsageType = DesignModeUsageType.ServerOnly, MetaPropertyName = "DH1")]
	public class ControlLayout : ControlLayoutBase
	{

		#region Constants: Private

		/// <summary>
		/// Collapsed profile property name.
		/// </summary>
		private const string CollapsedProfilePropertyName = "collapsed";

		/// <summary>
		/// AjaxEvents meta property name.
		/// </summary>
		private const string AjaxEventsPropertyName = "DH1";
		#endregion

		#region Fields: Private

		/// <summary>
		/// Stays null until the AjaxEvents getter or the copy constructor fills it, and
		/// WriteMetaData uses that null to skip the events block.
		/// </summary>
		private ControlLayoutAjaxEvents _ajaxEvents;
		#endregion

		#region Constructors: Public

		public ControlLayout() : base() {}

		/// <summary>
		/// Copies events only when the source has any, and assigns them through the private setter
		/// so the copy is bound to this new layout rather than to the source.
		/// </summary>
		public ControlLayout(ControlLayout source) : base(source) {
			if (source._ajaxEvents != null) {
				AjaxEvents = new ControlLayoutAjaxEvents(source._ajaxEvents);
			}
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Collection of AJAX events.
		/// </summary>
		[ViewStateMember, PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true),
		Description("Server-side Ajax EventHandlers")]
		public ControlLayoutAjaxEvents AjaxEvents {
			get {
				// Creates the collection on first access, and if view state is already being
				// tracked, starts tracking on the new collection too so its changes are saved with
				// the control.
				if (_ajaxEvents == null) {
					_ajaxEvents = new ControlLayoutAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Rebinds the parent control and owners to this layout, so the value must not be null
			// because it is used straight away.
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

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Only the "DH1" name is handled here and every other name is left to the base class;
			// ReadInto and ReadOut bracket the nested object so the reader ends at the same level
			// it started.
			switch (reader.CurrentName) {
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void ApplyProfileData(string propertyName, object propertyValue) {
			base.ApplyProfileData(propertyName, propertyValue);
			switch(propertyName) {
				case CollapsedProfilePropertyName:
					// Convert.ToBoolean accepts booleans and strings such as "true", turns null
					// into false, and throws FormatException for other strings.
					Collapsed = Convert.ToBoolean(propertyValue);
					break;
			}
		}
		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer,
				IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
		}

		/// <summary>
		/// Returns a copy of an object.
		/// </summary>
		/// <returns>Copy of an object.</returns>
		public override object Clone() {
			return new ControlLayout(this);
		}

		/// <summary>
		/// Save to config storage.
		/// </summary>
		/// <param name="writer">Storage data writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Reads the field, not the property, so an empty collection is not created just to be
			// written.
			if (_ajaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				_ajaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

	#endregion

	#region Class: ControlLayoutConfigProxy

	[ToolboxItem(false)]
	public sealed class ControlLayoutConfigProxy
	{

		#region Constructors: Public

		public ControlLayoutConfigProxy(string align, string defaultMargins, string padding) {
			_align = align;
			_defaultMargins = defaultMargins;
			_padding = padding;
		}

		#endregion

		#region Methods: Public

		public string ToJsonString() {
			using (var sw = new System.IO.StringWriter()) {
				using (var jw = new Newtonsoft.Json.JsonTextWriter(sw)) {
					jw.WriteStartObject();

					// Example: align "Left", margins "0 0 0 0" and padding "5 5 5 5" give
					// {"align":"left","padding":"5 5 5 5"}, and all-default inputs give {}. The
					// comparisons are exact, so "0 0 0 0" written with other spacing is still
					// emitted.
					if (_align != string.Empty) {
						jw.WritePropertyName("align");
						jw.WriteValue(_align.ToLower());
					}

					if (_defaultMargins != "0 0 0 0") {
						jw.WritePropertyName("defaultMargins");
						jw.WriteValue(_defaultMargins);
					}

					if (_padding != "0 0 0 0") {
						jw.WritePropertyName("padding");
						jw.WriteValue(_padding);
					}

					jw.WriteEndObject();

					return sw.ToString();
				}
			}
		}

		#endregion

		#region Fields: Private

		private readonly string _align;
		private readonly string _defaultMargins;
		private readonly string _padding;
		#endregion

	}

	#endregion

}

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Import

	using System;
	using System.Web.UI;
	using Norlelia.Common.Json;

	#endregion

	#region Class: ExtendedJsonConverter

	public abstract class ExtendedJsonConverter : NorleliaJsonConverter
	{
		#region Properties: Public

		public string PropertyName {
			get;
			set;
		}

		public object Owner {
			get;
			set;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Searches inherited attributes too, and returns null when it finds none or more than one.
		/// </summary>
		public static InstanceOfAttribute GetInstanceOfAttribute(Type classType) {
			object[] attributes = classType.GetCustomAttributes(typeof(InstanceOfAttribute), true);
			return attributes.Length == 1 ? (InstanceOfAttribute)attributes[0] : null;
		}

		/// <summary>
		/// Takes the Owner of a StateManagedItem owner first; otherwise it casts Owner to Control,
		/// giving null for any other type.
		/// </summary>
		public Control GetOwner() {
			var stateManagedItem = Owner as StateManagedItem;
			if (stateManagedItem != null) {
				return stateManagedItem.Owner;
			}
			return Owner as Control;
		}
		#endregion
	}

	#endregion
}

namespace Norlelia.UI.WebControls.Controls
{
	#region Import

	using System;
	using System.ComponentModel;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: ControlLayoutConfigProxyJsonConverter

	[ToolboxItem(false)]
	public class ControlLayoutConfigProxyJsonConverter : ExtendedJsonConverter
	{

		#region Methods: Public

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value,
				Newtonsoft.Json.JsonSerializer serializer) {
			// The cast relies on CanConvert having admitted only ControlLayoutConfigProxy values.
			// When the JSON counts as empty, neither the property name nor a value is written,
			// which is why this method writes the name itself.
			string valueStr = ((ControlLayoutConfigProxy)value).ToJsonString();

			if (ControlUtilities.IsEmptyObject(valueStr)) {
				return;
			}

			writer.WritePropertyName(PropertyName);
			// The string is already JSON, so it is inserted raw rather than being escaped as a
			// string.
			writer.WriteRawValue(valueStr);
		}

		public override bool CanConvert(Type objectType) {
			// Because ControlLayoutConfigProxy is sealed, this matches only that exact type.
			return typeof(ControlLayoutConfigProxy).IsAssignableFrom(objectType);
		}
		#endregion

	}

	#endregion

}
