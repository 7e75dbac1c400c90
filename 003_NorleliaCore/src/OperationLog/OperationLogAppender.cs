/*
 * Writes operation-audit events from log4net into the SysOperationAudit table. Append expects the
 * event's message object to be an ILogMessage, which supplies the user connection, date, type,
 * result, client address, owner and text. It builds a parameterized insert, fills its parameters
 * from the message and executes it. Type and result are stored as ids looked up by code through
 * subqueries, so the database resolves them inside the same statement. Any failure, including a
 * message of the wrong type, is written to the class's own logger and not passed back to log4net.
 */
using Norlelia.Core.DB;
using log4net.Core;

namespace Norlelia.Core.OperationLog {
	#region Class: OperationLogAppender

	public class OperationLogAppender : log4net.Appender.AppenderSkeleton {

		#region Fields: Private

		private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(OperationLogAppender));
		private Insert _insert;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds a subquery that returns the Id of the row in the given table whose Code equals a
		/// text parameter. Used as the value of an insert's Set, it turns a code string into a
		/// foreign-key value within the same statement.
		/// </summary>
		private Select CreateIdByCodeSelect(UserConnection userConnection, string schemaName, string parameterName) {
			return new Select(userConnection)
				.Column("Id")
				.From(schemaName)
				.Where("Code")
				.IsEqual(new QueryParameter(parameterName, null, "Text")) as Select;
		}

		#endregion

		#region Methods: Protected

		protected override void Append(LoggingEvent loggingEvent) {
			try {
				var message = loggingEvent.MessageObject as ILogMessage;
				if (message == null) {
					// Thrown only to reach the catch below, so an event whose message is not an
					// ILogMessage is logged as an error and adds no row.
					throw new System.InvalidCastException();
				}
				UserConnection userConnection = message.UserConnection;
				var contactId = userConnection.CurrentUser.ContactId;
				System.DateTime utcNow = System.DateTime.UtcNow;
				const string dateParamName = "DateParam";
				const string typeCodeParamName = "TypeCode";
				const string resultCodeParamName = "ResultCode";
				const string ownerIdParamName = "OwnerId";
				const string clientIpParamName = "ClientIP";
				const string descriptionParamName = "Description";
				// The insert is built for each event, with that event's connection, user and time,
				// so CreatedOn, CreatedById, ModifiedOn and ModifiedById reflect the current event.
				{
					_insert = new Insert(userConnection)
							.Into("SysOperationAudit")
							.Set("Date", new QueryParameter(dateParamName, null, "DateTime"))
							.Set("TypeId", CreateIdByCodeSelect(userConnection, "SysOperationType", typeCodeParamName))
							.Set("ResultId", CreateIdByCodeSelect(userConnection, "SysOperationResult", resultCodeParamName))
							.Set("OwnerId", new QueryParameter(ownerIdParamName, null, "Guid"))
							.Set("ClientIP", new QueryParameter(clientIpParamName, null, "ShortText"))
							.Set("Description", new QueryParameter(descriptionParamName, null, "Text"))
							.Set("CreatedOn", Column.Parameter(utcNow))
							.Set("CreatedById", Column.Parameter(contactId))
							.Set("ModifiedOn", Column.Parameter(utcNow))
							.Set("ModifiedById", Column.Parameter(contactId));
					_insert.InitializeParameters();
				}
				QueryParameterCollection insertParameters = _insert.Parameters;
				insertParameters.GetByName(dateParamName).Value = message.Date;
				// The subqueries compare the Code columns with ToString of Type and Result, so
				// those strings must match existing codes.
				insertParameters.GetByName(typeCodeParamName).Value = message.Type.ToString();
				insertParameters.GetByName(resultCodeParamName).Value = message.Result.ToString();
				insertParameters.GetByName(clientIpParamName).Value = message.ClientIP;
				insertParameters.GetByName(descriptionParamName).Value = message.Message;
				// OwnerId is set only when the message has a non-empty owner; otherwise it stays null.
				if (!Norlelia.Common.GuidUtilities.IsEmpty(message.OwnerId)) {
					insertParameters.GetByName(ownerIdParamName).Value = message.OwnerId;
				}
				_insert.Execute();
			} catch (System.Exception exception) {
				_log.Error(exception.ToString());
			}
		}

		#endregion
	}

	#endregion
}
