namespace Norlelia.Services.Metadata
{
	#region Class: ServiceAuthInfo

	/// <summary>
	/// Sign-in settings of a service; each kind of sign-in has its own class.
	/// </summary>
	public abstract class ServiceAuthInfo
	{

		#region Properties: Public

		public abstract AuthType AuthType { get; }

		#endregion

	}

	#endregion
}
