namespace Norlelia.Services.Metadata
{
	#region Class: BasicAuthInfo

	/// <summary>
	/// Sign-in by user name and password sent with each request (HTTP basic authentication).
	/// </summary>
	public class BasicAuthInfo : ServiceAuthInfo
	{

		#region Properties: Public

		public override AuthType AuthType {
			get {
				return AuthType.Basic;
			}
		}

		public ServiceParameterValue Username { get; set; }

		public ServiceParameterValue Password { get; set; }

		#endregion

	}

	#endregion
}
