/*
 * Parses a key into a schema name, column name and record Id, and checks that the schema has that
 * column and that it is localizable. It then writes the value either into the record's own row or
 * into the schema's localization table. The number of affected rows decides the outcome: zero
 * becomes the same not-found failure as a missing column. Nothing is buffered, so each write is
 * final when the method returns.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
using System;

namespace Norlelia.Core.Translation.Writer {

	#region Class: DataResourceWriter
	/// <summary>
	/// Writes a translation of a localizable column of a record: the value of the default culture goes to the
	/// record's own table, the value of another culture to the localization table of the schema.
	/// </summary>
	internal class DataResourceWriter : IResourceWriter {

		#region Constants: Private

		private const string SysCultureColumnName = "SysCultureId";
		private const string RecordColumnName = "RecordId";
		private const string ModifiedOnColumnName = "ModifiedOn";
		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly IQueryExecutor _queryExecutor;
		private readonly IDataKeyParser _keyParser;

		#endregion

		#region Constructors: Internal

		internal DataResourceWriter(UserConnection userConnection, IQueryExecutor queryExecutor,
				IDataKeyParser keyParser) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(keyParser, "keyParser");
			_userConnection = userConnection;
			_queryExecutor = queryExecutor;
			_keyParser = keyParser;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Targets the record by the schema's primary column and returns 0 when no record has that
		/// Id.
		/// </summary>
		private int UpdateDefaultCultureValue(EntitySchema entitySchema, string columnName, Guid recordId,
				string value) {
			var update = new Update(_userConnection, entitySchema.Name)
					.Set(columnName, Column.Parameter(value))
					.Set(ModifiedOnColumnName, Column.Parameter(DateTime.UtcNow))
				.Where(entitySchema.GetDBPrimaryColumnName()).IsEqual(Column.Parameter(recordId)) as Update;
			return _queryExecutor.Execute(update);
		}

		/// <summary>
		/// Updates first and inserts only when no row exists for this record and culture. Example:
		/// the first German value for record R inserts one row, and later German values for R
		/// update that row. Both timestamps of a new row share one utcNow.
		/// </summary>
		private int WriteCultureValue(EntitySchema entitySchema, string columnName, Guid recordId, Guid cultureId,
				string value) {
			string localizationSchemaName = entitySchema.LocalizationSchemaName;
			DateTime utcNow = DateTime.UtcNow;
			var update = new Update(_userConnection, localizationSchemaName)
					.Set(columnName, Column.Parameter(value))
					.Set(ModifiedOnColumnName, Column.Parameter(utcNow))
				.Where(RecordColumnName).IsEqual(Column.Parameter(recordId))
					.And(SysCultureColumnName).IsEqual(Column.Parameter(cultureId)) as Update;
			// A count above zero means the row already existed, so no insert is needed.
			int count = _queryExecutor.Execute(update);
			if (count > 0) {
				return count;
			}
			var insert = new Insert(_userConnection)
				.Into(localizationSchemaName)
				.Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("CreatedOn", Column.Parameter(utcNow))
				.Set(ModifiedOnColumnName, Column.Parameter(utcNow))
				.Set(RecordColumnName, Column.Parameter(recordId))
				.Set(SysCultureColumnName, Column.Parameter(cultureId))
				.Set(columnName, Column.Parameter(value));
			return _queryExecutor.Execute(insert);
		}

		#endregion

		#region Methods: Public

		public IActionResult WriteLocalizableValue(string key, string value, Guid cultureId) {
			ValidateUtilities.CheckArgumentNullOrEmpty(key, "key");
			ValidateUtilities.CheckArgumentNull(value, "value");
			ValidateUtilities.CheckArgumentEmpty(cultureId, "cultureId");
			IDataResourceInfo resourceInfo = _keyParser.ParseDataKey(key);
			EntitySchema entitySchema = _userConnection.EntitySchemaManager.FindInstanceByName(resourceInfo.SchemaName);
			// The null-conditional access makes an unknown schema fall through to the failure
			// below instead of throwing.
			EntitySchemaColumn column = entitySchema?.Columns.FindByName(resourceInfo.ColumnName);
			if (column == null || !column.IsLocalizable) {
				string message = string.Format(new LocalizableString(ResourceManagerName,
					"Translation.Exception.ResourceNotFound"), key);
				return ActionResult.CreateFailureResult(message);
			}
			// Only the default culture writes to the main table; every other culture goes to the
			// localization table. The column's own Name is passed on, not the parsed text.
			int count = cultureId == GeneralResourceStorage.DefCultureId
				? UpdateDefaultCultureValue(entitySchema, column.Name, resourceInfo.Key, value)
				: WriteCultureValue(entitySchema, column.Name, resourceInfo.Key, cultureId, value);
			// For the default culture this happens when no record has the Id; the localization
			// path inserts a row when its update misses.
			if (count == 0) {
				string message = string.Format(new LocalizableString(ResourceManagerName,
					"Translation.Exception.ResourceNotFound"), key);
				return ActionResult.CreateFailureResult(message);
			}
			return ActionResult.CreateSuccessResult();
		}

		/// <summary>
		/// Data values are written straight to their tables, so there is nothing to reload.
		/// </summary>
		public void Actualize() {
		}

		#endregion

	}
	#endregion

}
