namespace Norlelia.Services.Metadata
{
	#region Class: DigestAuthInfo

	/// <summary>
	/// Sign-in by user name and password answered to the server's challenge (HTTP digest authentication); it
	/// carries the same values as <see cref="BasicAuthInfo"/>.
	/// </summary>
	public class DigestAuthInfo : BasicAuthInfo
	{

		#region Properties: Public

		public override AuthType AuthType {
			get {
				return AuthType.Digest;
			}
		}

		#endregion

	}

	#endregion
}
