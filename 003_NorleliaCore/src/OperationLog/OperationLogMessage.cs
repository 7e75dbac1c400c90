/*
 * Builds one operation-log entry when constructed: the connection, operation type, result and
 * text, a UTC timestamp and the client address. The owner is copied from the connection's current
 * user at that moment.
 */
using System;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.OperationLog
{
	/// <summary>
	/// A record of the operation log: what the current user of a connection did, with which result.
	/// </summary>
	public class OperationLogMessage : ILogMessage
	{
		public OperationLogMessage(UserConnection userConnection, OperationType type, OperationResult result,
				string message, string clientIP = null) {
			// A null connection throws here. A null client IP becomes an empty string. When the
			// connection has no current user, OwnerId stays Guid.Empty and OwnerName stays null.
			if (userConnection == null) {
				throw new ArgumentNullException("userConnection");
			}
			UserConnection = userConnection;
			Type = type;
			Result = result;
			Message = message;
			Date = DateTime.UtcNow;
			ClientIP = clientIP ?? string.Empty;
			SysUserInfo currentUser = userConnection.CurrentUser;
			if (currentUser != null) {
				OwnerId = currentUser.Id;
				OwnerName = currentUser.Name;
			}
		}

		public UserConnection UserConnection { get; private set; }

		public OperationType Type { get; set; }

		public DateTime Date { get; private set; }

		public OperationResult Result { get; set; }

		public string ClientIP { get; private set; }

		public Guid OwnerId { get; private set; }

		public string OwnerName { get; private set; }

		public string Message { get; set; }
	}
}
