/*
 * Decides whether the live database table for an entity schema matches that schema's columns,
 * foreign keys and indexes. IsEqualToDbStructure runs the three checks in that order and returns
 * false at the first mismatch. Each check reads the table's structure into a dictionary through an
 * engine-specific metadata query, then walks the schema against it. Every read opens its own
 * executor from the schema's system user connection and disposes the reader and executor before
 * returning. Record-right schemas are checked only for table existence.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	internal class EntitySchemaComparer : IEntitySchemaComparer
	{
		/// <summary>
		/// The three reader helpers differ only in the engine's SQL text. Each binds the table name
		/// and the DB schema name as parameters, and the caller must dispose the returned reader.
		/// </summary>
		private static IDataReader GetTableExistsDataReader(string entitySchemaName, DBExecutor dbExecutor,
				UserConnection userConnection) {
			DBEngine dbEngine = userConnection.DBEngine;
			var tableExistsQuery = new CustomQuery(userConnection,
					dbEngine.GetIsEntitySchemaExistSqlText())
					.WithParameter("EntitySchemaName", entitySchemaName);
			userConnection.DBMetaScript.AddDBSchemaNameParameter(tableExistsQuery);
			IDataReader tableExistsDataReader = tableExistsQuery.ExecuteReader(dbExecutor);
			return tableExistsDataReader;
		}

		private static IDataReader GetColumnsDataReader(string entitySchemaName, DBExecutor dbExecutor,
				UserConnection userConnection) {
			DBEngine dbEngine = userConnection.DBEngine;
			var columnsQuery = new CustomQuery(userConnection,
					dbEngine.GetColumnListQuerySqlText())
					.WithParameter("EntitySchemaName", entitySchemaName);
			userConnection.DBMetaScript.AddDBSchemaNameParameter(columnsQuery);
			IDataReader columnsDataReader = columnsQuery.ExecuteReader(dbExecutor);
			return columnsDataReader;
		}

		private static IDataReader GetIndexesDataReader(string entitySchemaName, DBExecutor dbExecutor,
				UserConnection userConnection) {
			DBEngine dbEngine = userConnection.DBEngine;
			var indexesQuery = new CustomQuery(userConnection,
					dbEngine.GetIndexesQuerySqlText())
					.WithParameter("EntitySchemaName", entitySchemaName);
			userConnection.DBMetaScript.AddDBSchemaNameParameter(indexesQuery);
			IDataReader indexesDataReader = indexesQuery.ExecuteReader(dbExecutor);
			return indexesDataReader;
		}

		/// <summary>
		/// Maps column name to its data value type and default text; a repeated column name in the
		/// result set makes Add throw.
		/// </summary>
		private static Dictionary<string, Tuple<DataValueType, string>> GetColumnsDbStructure(
				string schemaName, UserConnection userConnection) {
			var columns = new Dictionary<string, Tuple<DataValueType, string>>();
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader columnsDataReader = GetColumnsDataReader(schemaName, dbExecutor,
						userConnection)) {
					while (columnsDataReader.Read()) {
						string columnName = columnsDataReader.GetColumnValue<string>("COLUMN_NAME");
						DataValueType dataValueType = userConnection.DBMetaScript.CreateDBDataValueType(columnsDataReader);
						string dataDefault = columnsDataReader.GetColumnValue<string>("DATA_DEFAULT");
						// Trailing whitespace is trimmed because the default is later compared as
						// a whole string, and padding returned by the engine would cause a
						// mismatch.
						if (dataDefault != null) {
							dataDefault = dataDefault.TrimEnd();
						}
						columns.Add(columnName, new Tuple<DataValueType, string>(dataValueType, dataDefault));
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// Maps each referencing column to its referenced table and cascade flag.
		/// </summary>
		private static Dictionary<string, Tuple<string, bool>> GetForeignKeysDbStructure(string schemaName,
				UserConnection userConnection) {
			var foreignKeys = new Dictionary<string, Tuple<string, bool>>();
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				DBMetaScript dbMetaScript = userConnection.DBMetaScript;
				using (IDataReader dataReader = dbMetaScript.GetForeignKeysDataReader(dbExecutor, schemaName)) {
					while (dataReader.Read()) {
						string parentColumnName = dataReader.GetColumnValue<string>("PARENT_COLUMN_NAME");
						// A column with two foreign keys is treated as an invalid state and throws
						// rather than picking one.
						if (foreignKeys.ContainsKey(parentColumnName)) {
							throw new InvalidObjectStateException(string.Format(
									new LocalizableString("Norlelia.Core",
											"EntitySchema.Exception.ColumnHasSeveralForeignKeys"),
									parentColumnName, schemaName));
						}
						string referencedSchemaName = dataReader.GetColumnValue<string>("REFERENCED_TABLE_NAME");
						bool isCascadeOption = dbMetaScript.GetIsForeignKeyCascade(dataReader);
						foreignKeys.Add(parentColumnName, new Tuple<string, bool>(referencedSchemaName,
								isCascadeOption));
					}
				}
			}
			return foreignKeys;
		}

		/// <summary>
		/// The reader returns one row per index column, so rows sharing an index name are merged:
		/// (IX_A, Name) and (IX_A, Code) give IX_A → [Name, Code]. Uniqueness is taken from the
		/// first row of each index.
		/// </summary>
		private static Dictionary<string, Tuple<List<string>, bool>> GetIndexesDbStructure(string schemaName,
				UserConnection userConnection) {
			var indexes = new Dictionary<string, Tuple<List<string>, bool>>();
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader indexesDataReader = GetIndexesDataReader(schemaName, dbExecutor,
						userConnection)) {
					DBMetaScript dbMetaScript = userConnection.DBMetaScript;
					while (indexesDataReader.Read()) {
						string indexName = indexesDataReader.GetColumnValue<string>("INDEX_NAME");
						string columnName = indexesDataReader.GetColumnValue<string>("COLUMN_NAME");
						bool isUnique = dbMetaScript.GetIsIndexUnique(indexesDataReader);
						if (!indexes.ContainsKey(indexName)) {
							var index = new Tuple<List<string>, bool>(new List<string> { columnName }, isUnique);
							indexes.Add(indexName, index);
						} else {
							indexes[indexName].Item1.Add(columnName);
						}
					}
				}
			}
			return indexes;
		}

		/// <summary>
		/// Equal counts plus every schema column being found by ColumnValueName means the two
		/// column sets coincide. Types are compared through the engine's own equality rule.
		/// </summary>
		private static bool GetAreColumnsEqualToDbStructure(EntitySchema schema) {
			var userConnection = schema.SystemUserConnection;
			Dictionary<string, Tuple<DataValueType, string>> columns = GetColumnsDbStructure(schema.Name, userConnection);
			EntitySchemaColumnCollection columnsSchema = schema.Columns;
			if (columns.Count != columnsSchema.Count) {
				return false;
			}
			foreach (EntitySchemaColumn columnSchema in columnsSchema) {
				if (!columns.ContainsKey(columnSchema.ColumnValueName)) {
					return false;
				}
				Tuple<DataValueType, string> columnDbStructure = columns[columnSchema.ColumnValueName];
				if (columnDbStructure == null) {
					return false;
				}
				DataValueType columnDataValueType = columnDbStructure.Item1;
				DataValueType dataValueType = columnSchema.DataValueType;
				if (!userConnection.DBMetaScript.GetIsDataValueTypeEquals(dataValueType, columnDataValueType)) {
					return false;
				}
				// Defaults are checked only when the schema declares one. The engine renders the
				// expected default from the schema column, and that is compared case-insensitively
				// with the stored text.
				if (columnSchema.DefValue.Source != DefaultValueSource.None) {
					string columnDefaultValue = columnDbStructure.Item2;
					if (!string.Equals(userConnection.DBEngine.GetColumnDefValue(columnSchema, columnDefaultValue),
						columnDefaultValue, StringComparison.OrdinalIgnoreCase)) {
						return false;
					}
				}
			}
			// The primary column is compared by Name against the name the database reports.
			string dbPrimaryColumnName = userConnection.DBMetaScript.GetPrimaryColumnName(schema.Name);
			if (schema.PrimaryColumn.Name != dbPrimaryColumnName) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only lookup columns that are not weak references must have a foreign key, matched on
		/// target table and cascade. Extra foreign keys in the database do not cause a mismatch.
		/// </summary>
		private static bool GetAreForeignKeysEqualToDbStructure(EntitySchema schema) {
			var userConnection = schema.SystemUserConnection;
			Dictionary<string, Tuple<string, bool>> foreignKeys = GetForeignKeysDbStructure(schema.Name, userConnection);
			foreach (EntitySchemaColumn columnSchema in schema.Columns) {
				if (columnSchema.DataValueType.IsLookup && !columnSchema.IsWeakReference) {
					if (!foreignKeys.ContainsKey(columnSchema.ColumnValueName)) {
						return false;
					}
					Tuple<string, bool> foreignKey = foreignKeys[columnSchema.ColumnValueName];
					string foreignKeyReferencedSchemaName = foreignKey.Item1;
					if (columnSchema.ReferenceSchema.Name != foreignKeyReferencedSchemaName) {
						return false;
					}
					bool foreignKeyIsCascade = foreignKey.Item2;
					if (columnSchema.IsCascade != foreignKeyIsCascade) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Runs two passes. First, each indexed column needs some single-column index on it, under
		/// any name. Then each declared index must exist by name with the same uniqueness and the
		/// same column set; column order is not compared. Extra database indexes are ignored.
		/// </summary>
		private static bool GetAreIndexesEqualToDbStructure(EntitySchema schema) {
			var userConnection = schema.SystemUserConnection;
			Dictionary<string, Tuple<List<string>, bool>> indexes = GetIndexesDbStructure(schema.Name, userConnection);
			foreach (EntitySchemaColumn column in schema.Columns) {
				if (!column.IsIndexed) {
					continue;
				}
				if (!indexes.Any(index => index.Value.Item1.Count == 1 &&
						index.Value.Item1.Contains(column.ColumnValueName))) {
					return false;
				}
			}
			foreach (EntitySchemaIndex index in schema.Indexes) {
				if (!indexes.ContainsKey(index.Name)) {
					return false;
				}
				Tuple<List<string>, bool> indexData = indexes[index.Name];
				bool indexDataIsUnique = indexData.Item2;
				if (index.IsUnique != indexDataIsUnique) {
					return false;
				}
				List<string> indes = indexData.Item1;
				if (index.Columns.Count != indes.Count) {
					return false;
				}
				foreach (EntitySchemaIndexColumn indexColumn in index.Columns) {
					if (!indes.Contains(indexColumn.Column.ColumnValueName)) {
						return false;
					}
				}
			}
			return true;
		}

		internal static bool GetTableExists(string tableName, UserConnection userConnection) {
			bool tableExists;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader dataReader = GetTableExistsDataReader(tableName, dbExecutor, userConnection)) {
					// The table counts as existing when the query returns at least one row.
					tableExists = dataReader.Read();
				}
			}
			return tableExists;
		}

		#region Methods: Public

		/// <summary>
		/// Each step queries the database separately, so a mismatch in columns skips the
		/// foreign-key and index queries entirely.
		/// </summary>
		public bool IsEqualToDbStructure(EntitySchema schema) {
			if (schema.Kind == EntitySchemaKind.RecordRight) {
				return GetTableExists(schema.Name, schema.SystemUserConnection);
			}
			if (!GetAreColumnsEqualToDbStructure(schema)) {
				return false;
			}
			if (!GetAreForeignKeysEqualToDbStructure(schema)) {
				return false;
			}
			if (!GetAreIndexesEqualToDbStructure(schema)) {
				return false;
			}
			return true;
		}

		#endregion
	}
}
