namespace Norlelia.Core
{
	using System;
	using System.Configuration;
	using System.Runtime.Serialization;

	#region Class: SystemUserConnection

	/// <summary>
	/// Connection of the application itself, which the <see cref="AppConnection"/> creates at start. It logs
	/// in as the system user: the user named by the SystemUserName application setting, "Supervisor" by
	/// default. It is no user login: it logs no session and needs no user licence.
	/// </summary>
	[Serializable]
	public class SystemUserConnection : UserConnection
	{
		#region Constants: Public

		/// <summary>
		/// Name of the system user when the application settings name none.
		/// </summary>
		public const string DefSystemUserName = "Supervisor";

		#endregion

		#region Constructors: Protected

		protected SystemUserConnection(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SystemUserConnection(AppConnection appConnection) : base(appConnection) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the system user.
		/// </summary>
		public string SystemUserName {
			get {
				string name = ConfigurationManager.AppSettings["SystemUserName"];
				return string.IsNullOrEmpty(name) ? DefSystemUserName : name;
			}
		}

		#endregion

		#region Methods: Protected

		protected internal override void InitializeCurrentUser(string userName, TimeZoneInfo timeZone,
				string clientIP = null, string agent = null, bool logSessionStart = true) {
			base.InitializeCurrentUser(string.IsNullOrEmpty(userName) ? SystemUserName : userName, timeZone,
				clientIP, agent, false);
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// The system connection is no user login, so it needs no user licence.
		/// </summary>
		internal override void CheckLicense() {
		}

		#endregion
	}

	#endregion
}
