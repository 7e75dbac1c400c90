namespace Norlelia.Services.Metadata
{
	using System;
	using Norlelia.Common;

	#region Class: ServiceMethod

	/// <summary>
	/// Method of a service: its request and response, time-out and whether it signs in with the service's
	/// sign-in settings.
	/// </summary>
	public class ServiceMethod
	{

		#region Properties: Public

		public Guid UId { get; set; }

		public string Name { get; set; }

		public LocalizableString Caption { get; set; }

		/// <summary>
		/// Time-out of the request.
		/// </summary>
		public int Timeout { get; set; }

		public ServiceMethodRequest Request { get; set; }

		public ServiceMethodResponse Response { get; set; }

		/// <summary>
		/// Whether the call signs in with <see cref="Norlelia.Services.ServiceSchema.AuthInfo"/>.
		/// </summary>
		public bool UseAuthInfo { get; set; }

		/// <summary>
		/// SOAPAction header of the request of a SOAP service.
		/// </summary>
		public string SoapAction { get; set; }

		#endregion

	}

	#endregion
}
