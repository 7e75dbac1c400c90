namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	#region Class: AjaxEventJsonConverter

	/// <summary>
	/// Writes an AJAX event of a component into the client configuration of its owner:
	/// the event name, the control that raises it on the server, the client handler and the
	/// event's own settings.
	/// </summary>
	public class AjaxEventJsonConverter : ExtendedJsonConverter
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets the server name of the event (the property name in the events collection).
		/// </summary>
		public string EventName {
			get;
			set;
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(ComponentAjaxEvent).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var ajaxEvent = value as ComponentAjaxEvent;
			if (ajaxEvent == null) {
				return;
			}
			writer.WritePropertyName(PropertyName);
			writer.WriteStartObject();
			writer.WritePropertyName("eventName");
			writer.WriteValue(EventName ?? string.Empty);
			Control control = GetOwner() ?? ajaxEvent.Owner;
			if (control != null) {
				writer.WritePropertyName("controlId");
				writer.WriteValue(control.UniqueID);
			}
			if (!string.IsNullOrEmpty(ajaxEvent.OnClientEvent)) {
				writer.WritePropertyName("fn");
				writer.WriteRawValue("function(sender,args){" + ajaxEvent.OnClientEvent + "}");
			}
			string config = ajaxEvent.GetClientConfig(Owner as IManualConfigSerialization);
			if (!ControlUtilities.IsEmptyObject(config)) {
				writer.WritePropertyName("config");
				writer.WriteRawValue(config);
			}
			writer.WriteEndObject();
		}

		#endregion
	}

	#endregion
}
