namespace Norlelia.Services.Metadata
{
	using System;

	#region Class: OAuth20AuthInfo

	/// <summary>
	/// Sign-in by an OAuth 2.0 token of the registered application.
	/// </summary>
	public class OAuth20AuthInfo : ServiceAuthInfo
	{

		#region Properties: Public

		public override AuthType AuthType {
			get {
				return AuthType.OAuth20;
			}
		}

		/// <summary>
		/// Identifier of the application registered for the service.
		/// </summary>
		public Guid ApplicationId { get; set; }

		#endregion

	}

	#endregion
}
