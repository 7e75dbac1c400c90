namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Using Directives

	using Norlelia.Core;

	#endregion

	#region Class: DesignModeEventDescriptorJsonConverter

	/// <summary>
	/// Turns the text a designer's object inspector sends for an event into the event's value: the
	/// name of its handler.
	/// </summary>
	public static class DesignModeEventDescriptorJsonConverter
	{
		#region Methods: Public

		/// <summary>
		/// Returns the name of the handler of the event; null when the text is empty (the event has no
		/// handler).
		/// </summary>
		public static object DeserializeValue(DesignModeEventDescriptor descriptor, object target, string value) {
			return string.IsNullOrEmpty(value) ? null : value.Trim();
		}

		#endregion
	}

	#endregion
}
