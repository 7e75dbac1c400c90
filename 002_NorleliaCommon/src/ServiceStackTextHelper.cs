namespace Norlelia.Common
{
	using ServiceStack.Text;

	#region Class: ServiceStackTextHelper

	/// <summary>
	/// Settings and calls of the ServiceStack.Text JSON serializer that the web services use.
	/// </summary>
	public static class ServiceStackTextHelper
	{

		#region Methods: Public

		/// <summary>
		/// Sets the process-wide serializer settings: dates are written in ISO 8601, as
		/// <see cref="Json.Json"/> writes them.
		/// </summary>
		public static void InitializeJsConfig() {
			JsConfig.DateHandler = DateHandler.ISO8601;
		}

		/// <summary>
		/// Serializes <paramref name="value"/> to JSON text.
		/// </summary>
		public static string Serialize<T>(T value) {
			return JsonSerializer.SerializeToString(value);
		}

		#endregion

	}

	#endregion

}
