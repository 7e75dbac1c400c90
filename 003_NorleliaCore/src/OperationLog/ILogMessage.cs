/*
 * Defines an operation log entry: its user connection, date, client IP and owner are read-only,
 * while its type, result and message can be set.
 */
using System;
namespace Norlelia.Core.OperationLog
{
	public interface ILogMessage
	{
		UserConnection UserConnection { get; }
		Core.Configuration.OperationType Type { get; set; }
		DateTime Date { get; }
		Core.Configuration.OperationResult Result { get; set; }
		string ClientIP { get; }
		Guid OwnerId { get; }
		string OwnerName { get; }
		string Message { get; set; }
	}
}
