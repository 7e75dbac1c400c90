/*
 * Writes a ConfirmableAjaxEvent as raw JSON, using the client config text from
 * ControlUtilities.GetClientConfig, or the empty object {} when the value is null.
 */
namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	using System;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Controls;

	public class ConfirmableAjaxEventJsonConverter : NorleliaJsonConverter
	{

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(ConfirmableAjaxEvent).IsAssignableFrom(objectType);
		}
		
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var confirmableAjaxEvent = (ConfirmableAjaxEvent)value;
			writer.WriteRawValue(confirmableAjaxEvent == null ? "{}" : 
					ControlUtilities.GetClientConfig(confirmableAjaxEvent, null));
		}

		#endregion
		
	}
}
