namespace Norlelia.Services.Metadata
{
	#region Class: ServiceMethodResponse

	/// <summary>
	/// Response of a service method: its body format and the parameters read from it.
	/// </summary>
	public class ServiceMethodResponse
	{

		#region Properties: Public

		public ServiceContentType ContentType { get; set; }

		public ServiceParameterCollection Parameters { get; set; }

		#endregion

	}

	#endregion
}
