namespace Norlelia.Core
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SSPUserConnection

	/// <summary>
	/// Connection of a portal (SSP) user. Its rights are checked by the <see cref="SSPSecurityEngine"/>, which
	/// limits the user to the schemas open to the portal.
	/// </summary>
	[Serializable]
	public class SSPUserConnection : UserConnection
	{
		#region Constructors: Protected

		protected SSPUserConnection(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SSPUserConnection(AppConnection appConnection) : base(appConnection) {
		}

		#endregion

		#region Methods: Protected

		protected internal override void InitializeDBSecurityEngine() {
			var securityEngine = new SSPSecurityEngine();
			securityEngine.Initialize(this);
			DBSecurityEngine = securityEngine;
		}

		#endregion
	}

	#endregion
}
