namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using System;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Norlelia.UI.WebControls.Utilities;

	#endregion

	#region Class: ToClientIdJsonConverter

	/// <summary>
	/// Writes a reference to a control as the control's client ID. The value is the control or
	/// its server ID, which is looked up from the owner; a custom value is written as it is.
	/// </summary>
	public class ToClientIdJsonConverter : ExtendedJsonConverter
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the value already is the client ID.
		/// </summary>
		public bool IsCustom { get; set; }

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(string) == objectType || typeof(Control).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			string clientId;
			var control = value as Control;
			if (control != null) {
				clientId = control.ClientID;
			} else {
				string id = value as string;
				if (string.IsNullOrEmpty(id)) {
					return;
				}
				clientId = id;
				if (!IsCustom) {
					Control owner = GetOwner();
					Control found = owner == null ? null : ControlUtilities.FindControl(owner, id, true);
					if (found != null) {
						clientId = found.ClientID;
					}
				}
			}
			if (!string.IsNullOrEmpty(PropertyName)) {
				writer.WritePropertyName(PropertyName);
			}
			writer.WriteValue(clientId);
		}

		#endregion
	}

	#endregion
}
