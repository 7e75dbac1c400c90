/*
 * Sets up a connection whose user is virtual. Initialization and restoration both bind a
 * VirtualUserInfo to this connection, switch to the virtual database executor and record that
 * executor's runtime type.
 */
using System;
using System.Runtime.Serialization;
using Norlelia.Core.Configuration;
using Norlelia.Core.Entities.Events;
namespace Norlelia.Core
{
	/// <summary>
	/// Specialized user connection overriding behaviour of its base class for virtual login use.
	/// </summary>
	[Serializable]
	public class VirtualLoginUserConnection : UserConnection
	{
		/// <summary>
		/// Deserialization constructor; it adds no state beyond the base class.
		/// </summary>
		protected VirtualLoginUserConnection(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public VirtualLoginUserConnection(AppConnection appConnection) : base(appConnection) {}

		protected internal override void InitializeCurrentUser(string userName, TimeZoneInfo timeZone,
			string clientIP, string agent, bool logSessionStart = true) {
			// All parameters, including logSessionStart, go unused here.
			CurrentUser = new VirtualUserInfo(this);
			DBExecutor = DBExecutor.GetVirtualExecutor();
			DBExecutorType = DBExecutor.GetType();
			// Only initialization registers the user with the security engine;
			// RestoreCurrentUserInfo skips this step.
			DBSecurityEngine.SetCurrentUserInfo(CurrentUser);
		}

		protected internal override void RestoreCurrentUserInfo() {
			CurrentUser = new VirtualUserInfo(this);
			DBExecutor = DBExecutor.GetVirtualExecutor();
			DBExecutorType = DBExecutor.GetType();
		}
	}
}
