/*
 * Lists three kinds of entity schema administration: by operations, by columns, or by records.
 */
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
using Norlelia.Common.Json;
using Norlelia.Core.Configuration;
using ILogMessage = global::Norlelia.Core.OperationLog.ILogMessage;
namespace Norlelia.Core.OperationLog
{
	public enum EntitySchemaAdministrationType
	{
		Operations,
		Columns,
		Records
	}
}
