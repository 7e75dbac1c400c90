namespace Norlelia.Core
{
	using System;
	using System.Security.Principal;

	#region Class: NorleliaPrincipal

	/// <summary>
	/// Principal of an application session: the identity with its roles and the session identifier.
	/// </summary>
	[Serializable]
	public class NorleliaPrincipal : GenericPrincipal
	{
		#region Constructors: Public

		public NorleliaPrincipal(IIdentity identity, string[] roles, string sessionId) : base(identity, roles) {
			SessionId = sessionId;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the session.
		/// </summary>
		public string SessionId { get; }

		#endregion
	}

	#endregion
}
