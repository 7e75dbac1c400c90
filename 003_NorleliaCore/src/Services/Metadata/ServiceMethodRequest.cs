namespace Norlelia.Services.Metadata
{
	#region Class: ServiceMethodRequest

	/// <summary>
	/// Request of a service method: its address relative to the service's base address, HTTP method, body
	/// format and parameters.
	/// </summary>
	public class ServiceMethodRequest
	{

		#region Fields: Private

		private ServiceParameterCollection _parameters;

		#endregion

		#region Properties: Public

		public string Uri { get; set; }

		public HttpMethodType MethodType { get; set; }

		public ServiceContentType ContentType { get; set; }

		public ServiceParameterCollection Parameters {
			get {
				return _parameters ?? (_parameters = new ServiceParameterCollection());
			}
		}

		#endregion

	}

	#endregion
}
