/*
 * Extends the base listener with process-schema fields read from the same data reader row. The
 * base constructor reads the shared columns first, and then this constructor reads the schema,
 * element, waiting-flag and signal columns of that row.
 */
using System;
using System.Data;
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Configuration {

	#region Class: ProcessSchemaListener

	[Serializable]
	public class ProcessSchemaListener : BaseProcessListener
	{
		/// <summary>
		/// Создает экземпляр класса на основе <paramref name="reader"/>, который отстартован на строке в результирующей
		/// выборке
		/// </summary>
		internal ProcessSchemaListener(IDataReader reader, DBTypeConverter dbTypeConverter, string defaultManagerName)
			: base(reader, dbTypeConverter, defaultManagerName) {
			object entitySchemaUId = reader["EntitySchemaUId"];
			// Only EntitySchemaUId is tested for null or DBNull, which maps a missing value to
			// Guid.Empty. The other Guid and bool columns go straight to the converter.
			EntitySchemaUId = entitySchemaUId.GetIsNullOrDBNullValue() ? Guid.Empty : dbTypeConverter.DBValueToGuid(entitySchemaUId);
			ProcessSchemaId = dbTypeConverter.DBValueToGuid(reader["ProcessSchemaId"]);
			ProcessSchemaElementUId = dbTypeConverter.DBValueToGuid(reader["ProcessSchemaElementUId"]);
			WaitingRandomSignal = dbTypeConverter.DBValueToBool(reader["WaitingRandomSignal"]);
			// A null Signal becomes an empty string, so callers can compare it without a null
			// check.
			Signal = DBUtilities.GetColumnValue<string>(reader, "Signal") ?? string.Empty;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ProcessSchemaListener"/>.
		/// </summary>
		public ProcessSchemaListener()
		{}

		#region Properties: Public

		public Guid EntitySchemaUId {get;set;}

		public Guid ProcessSchemaId {get;set;}

		public Guid ProcessSchemaElementUId {get;set;}

		public bool WaitingRandomSignal {get;set;}

		public string Signal {get;set;}

		#endregion
	}
	#endregion
}
