/*
 * Records administrative changes and user session events in the operation log through one shared
 * instance. Each public method picks an operation type and a result and builds the text with
 * GetMessage from a localizable resource named after the operation. It passes both to Log, which
 * wraps them in an OperationLogMessage and hands that object to the log4net logger named
 * "OperationLog" at Info level. All public methods are virtual and the constructor is protected,
 * so a subclass can change what any single operation writes.
 */
using System;
using log4net;
using Norlelia.Common;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.OperationLog
{
	/// <summary>
	/// Writes the operations of administration and of user sessions to the operation log: each call hands an
	/// <see cref="ILogMessage"/> to the "OperationLog" logger, whose <see cref="OperationLogAppender"/> stores it.
	/// </summary>
	public class OperationLogger
	{
		#region Constants: Private

		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Created together with the class; Instance always returns this object.
		/// </summary>
		private static readonly OperationLogger _instance = new OperationLogger();
		/// <summary>
		/// Resolved by name, so where the entries go depends on how log4net is configured for
		/// "OperationLog".
		/// </summary>
		private readonly ILog _log = LogManager.GetLogger("OperationLog");

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Protected so callers go through Instance while subclasses can still be created.
		/// </summary>
		protected OperationLogger() {
		}

		#endregion

		#region Properties: Public

		public static OperationLogger Instance {
			get {
				return _instance;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Looks up the resource "OperationLogger.Message." plus messageName and formats it with
		/// args. If the resource is missing or empty, the text falls back to the name followed by
		/// the arguments joined with commas. For example, GetMessage("SettingsEdit", "Code1", 5)
		/// yields "SettingsEdit: Code1, 5", and with no arguments the text is just the name.
		/// </summary>
		private static string GetMessage(string messageName, params object[] args) {
			string format = new LocalizableString(ResourceManagerName, "OperationLogger.Message." + messageName);
			if (string.IsNullOrEmpty(format)) {
				format = messageName + (args.Length > 0 ? ": " + string.Join(", ", args) : string.Empty);
				return format;
			}
			// If the resource has placeholders numbered beyond the supplied arguments,
			// string.Format throws FormatException.
			return string.Format(format, args);
		}

		/// <summary>
		/// Checks the connection for null through ValidateUtilities before the message object is
		/// built.
		/// </summary>
		private void Log(UserConnection userConnection, OperationType type, OperationResult result, string message,
				string clientIP = null) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			// The message object itself is logged, not a string, so appenders receive its typed
			// fields.
			_log.Info(new OperationLogMessage(userConnection, type, result, message, clientIP));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Only this method fills the message's ClientIP; every other method leaves it empty.
		/// </summary>
		public virtual void LogUserLogin(UserConnection userConnection, string userName, string clientIP) {
			Log(userConnection, OperationType.UserAuthorization, OperationResult.Login,
				GetMessage("UserLogin", userName, clientIP), clientIP);
		}

		/// <summary>
		/// Passes no arguments, so without a resource the text is just "UserSessionEnd".
		/// </summary>
		public virtual void LogUserSessionEnd(UserConnection userConnection) {
			Log(userConnection, OperationType.UserSession, OperationResult.SessionEnd, GetMessage("UserSessionEnd"));
		}

		/// <summary>
		/// Only the settings code and the value before the change go into the text; the new value
		/// is not recorded.
		/// </summary>
		public virtual void LogSettingsEdit(UserConnection userConnection, SysSettings settings, object oldValue) {
			Log(userConnection, OperationType.AdminSettings, OperationResult.Edit,
				GetMessage("SettingsEdit", settings.Code, oldValue));
		}

		public virtual void LogEntitySchemaExternalServiceRightEdit(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaExternalService, OperationResult.Edit,
				GetMessage("EntitySchemaExternalServiceRightEdit", recordId));
		}

		public virtual void LogEntitySchemaExternalServiceRightDelete(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaExternalService, OperationResult.Delete,
				GetMessage("EntitySchemaExternalServiceRightDelete", recordId));
		}

		public virtual void LogEntitySchemaOperationRightEdit(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaOperation, OperationResult.Edit,
				GetMessage("EntitySchemaOperationRightEdit", recordId));
		}

		public virtual void LogEntitySchemaOperationRightDelete(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaOperation, OperationResult.Delete,
				GetMessage("EntitySchemaOperationRightDelete", recordId));
		}

		/// <summary>
		/// Overload for removing the rights of one admin unit on a whole schema. It uses its own
		/// resource, ending in BySchema.
		/// </summary>
		public virtual void LogEntitySchemaOperationRightDelete(UserConnection userConnection, string schemaName,
				Guid adminUnitId) {
			Log(userConnection, OperationType.AdminEntitySchemaOperation, OperationResult.Delete,
				GetMessage("EntitySchemaOperationRightDeleteBySchema", schemaName, adminUnitId));
		}

		/// <summary>
		/// The three Denied methods share the type GetEntitySchemaOperationRights and the result
		/// AccessDenied. They differ only in their resource name.
		/// </summary>
		public virtual void LogDeniedOperationAppend(UserConnection userConnection, string schemaName) {
			Log(userConnection, OperationType.GetEntitySchemaOperationRights, OperationResult.AccessDenied,
				GetMessage("DeniedOperationAppend", schemaName));
		}

		public virtual void LogDeniedOperationEdit(UserConnection userConnection, string schemaName) {
			Log(userConnection, OperationType.GetEntitySchemaOperationRights, OperationResult.AccessDenied,
				GetMessage("DeniedOperationEdit", schemaName));
		}

		public virtual void LogDeniedOperationDelete(UserConnection userConnection, string schemaName) {
			Log(userConnection, OperationType.GetEntitySchemaOperationRights, OperationResult.AccessDenied,
				GetMessage("DeniedOperationDelete", schemaName));
		}

		public virtual void LogEntitySchemaColumnRightEdit(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaColumn, OperationResult.Edit,
				GetMessage("EntitySchemaColumnRightEdit", recordId));
		}

		public virtual void LogEntitySchemaColumnRightDelete(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaColumn, OperationResult.Delete,
				GetMessage("EntitySchemaColumnRightDelete", recordId));
		}

		/// <summary>
		/// The arguments reach the text in the order adminUnitId, schemaName, columnName, so the
		/// resource's placeholders {0} to {2} must follow that order.
		/// </summary>
		public virtual void LogEntitySchemaColumnRightDelete(UserConnection userConnection, Guid adminUnitId,
				string schemaName, string columnName) {
			Log(userConnection, OperationType.AdminEntitySchemaColumn, OperationResult.Delete,
				GetMessage("EntitySchemaColumnRightDeleteByColumn", adminUnitId, schemaName, columnName));
		}

		public virtual void LogEntitySchemaRecordDefRightEdit(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaRecordDefRight, OperationResult.Edit,
				GetMessage("EntitySchemaRecordDefRightEdit", recordId));
		}

		public virtual void LogEntitySchemaRecordDefRightDelete(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminEntitySchemaRecordDefRight, OperationResult.Delete,
				GetMessage("EntitySchemaRecordDefRightDelete", recordId));
		}

		public virtual void LogEntitySchemaRecordDefRightDelete(UserConnection userConnection, Guid granteeId,
				string schemaName) {
			Log(userConnection, OperationType.AdminEntitySchemaRecordDefRight, OperationResult.Delete,
				GetMessage("EntitySchemaRecordDefRightDeleteByGrantee", granteeId, schemaName));
		}

		/// <summary>
		/// isNew chooses the result, Add for a new right and Edit for a changed one. Both cases use
		/// the same resource text.
		/// </summary>
		public virtual void LogAdminOperationRightChange(UserConnection userConnection, Guid recordId, bool isNew) {
			Log(userConnection, OperationType.AdminOperation, isNew ? OperationResult.Add : OperationResult.Edit,
				GetMessage("AdminOperationRightChange", recordId));
		}

		public virtual void LogAdminOperationRightDelete(UserConnection userConnection, Guid recordId) {
			Log(userConnection, OperationType.AdminOperation, OperationResult.Delete,
				GetMessage("AdminOperationRightDelete", recordId));
		}

		/// <summary>
		/// By-grantee overload: the text holds the admin unit id and the operation id instead of a
		/// record id.
		/// </summary>
		public virtual void LogAdminOperationRightDelete(UserConnection userConnection, Guid adminUnitId,
				Guid adminOperationId) {
			Log(userConnection, OperationType.AdminOperation, OperationResult.Delete,
				GetMessage("AdminOperationRightDeleteByGrantee", adminUnitId, adminOperationId));
		}

		#endregion
	}
}
