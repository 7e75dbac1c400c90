/*
 * Makes the database tables match entity schemas by sending DDL text through CustomQuery on the
 * user connection. For each schema, InstallSchemas checks whether its table exists. If it does, it
 * reads the table's columns and adds the missing ones, or retypes differing ones when asked.
 * Otherwise it creates the table. Both paths record the column names the table had beforehand, so
 * AddForeignKeys constrains only lookup columns that are new in this run. Structure lookups take
 * SQL text from DBEngine, and the parameters they need come from DBMetaScript.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#region Class: DbStructureInstaller

	/// <summary>
	/// Brings the tables of entity schemas in line with the schemas: creates a missing table with the primary
	/// column as key, adds the columns the table lacks and, unless <see cref="ActionsConfig.SkipConstraintAction"/>
	/// is set, the foreign keys of the new lookup columns whose referenced table exists. No column is dropped.
	/// </summary>
	public class DbStructureInstaller
	{

		#region Constructors: Public

		public DbStructureInstaller(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public UserConnection UserConnection { get; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Wraps a name in double quotes and doubles any embedded quote, so a name such as a"b
		/// becomes "a""b". The name then stays one identifier and keeps its case.
		/// </summary>
		private static string Quote(string name) {
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		private CustomQuery CreateStructureQuery(string sqlText, string tableName) {
			// The table name goes in as the EntitySchemaName parameter rather than into the SQL
			// text, and DBMetaScript adds the database schema name the lookup text also expects.
			var query = new CustomQuery(UserConnection, sqlText).WithParameter("EntitySchemaName", tableName);
			UserConnection.DBMetaScript.AddDBSchemaNameParameter(query);
			return query;
		}

		private bool GetTableExists(string tableName) {
			string sqlText = UserConnection.DBEngine.GetIsEntitySchemaExistSqlText();
			// The engine's text returns a count or similar scalar; any value above zero means the
			// table is there.
			return Convert.ToInt64(CreateStructureQuery(sqlText, tableName).ExecuteScalar<object>()) > 0;
		}

		/// <summary>
		/// Returns the columns of the table with their types (null for a server type no data value type stands for).
		/// </summary>
		private Dictionary<string, DataValueType> GetTableColumns(string tableName) {
			// Ordinal, case-sensitive keys: a schema column is found only if its ColumnValueName
			// matches the server's name exactly.
			var columns = new Dictionary<string, DataValueType>(StringComparer.Ordinal);
			CustomQuery query = CreateStructureQuery(UserConnection.DBEngine.GetColumnListQuerySqlText(), tableName);
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = query.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						// A repeated name would overwrite the earlier entry. The type is null when
						// no data value type matches the server type, and UpdateColumns then
						// leaves that column's type alone.
						columns[reader.GetColumnValue<string>("COLUMN_NAME")] =
							UserConnection.DBMetaScript.CreateDBDataValueType(reader);
					}
				}
			}
			return columns;
		}

		private string GetColumnTypeSqlText(EntitySchemaColumn column) {
			var dbDataValueType = column.DataValueType as DBDataValueType;
			// A column whose data value type is not a DBDataValueType has no SQL type. CreateTable
			// and UpdateColumns skip it, so it never reaches the table.
			if (dbDataValueType == null) {
				return null;
			}
			var sb = new StringBuilder();
			dbDataValueType.BuildSqlText(sb, UserConnection.DBEngine);
			return sb.ToString();
		}

		private static IEnumerable<EntitySchemaColumn> GetStoredColumns(EntitySchema schema) {
			return schema.Columns.Where(column => !column.IsVirtual && !string.IsNullOrEmpty(column.ColumnValueName));
		}

		private void Execute(string sqlText) {
			new CustomQuery(UserConnection, sqlText).Execute();
		}

		private void CreateTable(EntitySchema schema) {
			var columnTexts = new List<string>();
			foreach (EntitySchemaColumn column in GetStoredColumns(schema)) {
				string typeSqlText = GetColumnTypeSqlText(column);
				if (typeSqlText == null) {
					continue;
				}
				string columnText = Quote(column.ColumnValueName) + " " + typeSqlText;
				// Only the primary column gets PRIMARY KEY, and only if its type produced SQL text
				// above.
				if (schema.PrimaryColumn != null && column.UId == schema.PrimaryColumn.UId) {
					columnText += " PRIMARY KEY";
				}
				columnTexts.Add(columnText);
			}
			Execute("CREATE TABLE " + Quote(schema.Name) + " (" + string.Join(", ", columnTexts) + ")");
		}

		private void UpdateColumns(EntitySchema schema, Dictionary<string, DataValueType> tableColumns,
				bool updateColumnTypes) {
			DBMetaScript metaScript = UserConnection.DBMetaScript;
			foreach (EntitySchemaColumn column in GetStoredColumns(schema)) {
				string typeSqlText = GetColumnTypeSqlText(column);
				if (typeSqlText == null) {
					continue;
				}
				string alterTable = "ALTER TABLE " + Quote(schema.Name) + " ";
				// A missing column is added. An existing one is only retyped when requested and
				// when its server type is known and differs.
				if (!tableColumns.TryGetValue(column.ColumnValueName, out DataValueType tableType)) {
					Execute(alterTable + "ADD COLUMN " + Quote(column.ColumnValueName) + " " + typeSqlText);
				} else if (updateColumnTypes && tableType != null
						&& !metaScript.GetIsDataValueTypeEquals(column.DataValueType, tableType)) {
					// USING casts the stored values to the new type, e.g. "Age" TYPE integer USING
					// "Age"::integer. The statement fails if a stored value cannot be cast.
					Execute(alterTable + "ALTER COLUMN " + Quote(column.ColumnValueName) + " TYPE " + typeSqlText +
						" USING " + Quote(column.ColumnValueName) + "::" + typeSqlText);
				}
			}
		}

		private void AddForeignKeys(EntitySchema schema, ICollection<string> columnsBefore) {
			foreach (EntitySchemaColumn column in GetStoredColumns(schema)) {
				// Only lookup columns that the table lacked before this run get a constraint, so
				// rerunning the install does not add the same key twice.
				if (!column.DataValueType.IsLookup || columnsBefore.Contains(column.ColumnValueName)) {
					continue;
				}
				EntitySchema referenceSchema = column.ReferenceSchema;
				// The referenced schema needs a primary column to point at, and its table must
				// already exist. Otherwise no constraint is made.
				if (referenceSchema?.PrimaryColumn == null || !GetTableExists(referenceSchema.Name)) {
					continue;
				}
				// The constraint name joins FK, the table name and the column name: table Contact,
				// column AccountId gives "FKContactAccountId".
				Execute("ALTER TABLE " + Quote(schema.Name) + " ADD CONSTRAINT " +
					Quote("FK" + schema.Name + column.ColumnValueName) + " FOREIGN KEY (" +
					Quote(column.ColumnValueName) + ") REFERENCES " + Quote(referenceSchema.Name) + " (" +
					Quote(referenceSchema.PrimaryColumn.ColumnValueName) + ")");
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Installs the table of each entity schema of <paramref name="schemaUIds"/>; virtual schemas and views are
		/// passed over. With <paramref name="updateColumnTypes"/> existing columns whose type differs from the
		/// schema's are changed to it.
		/// </summary>
		public void InstallSchemas(IEnumerable<Guid> schemaUIds, bool updateColumnTypes, ActionsConfig actionsConfig) {
			ValidateUtilities.CheckArgumentNull(schemaUIds, "schemaUIds");
			EntitySchemaManager manager = UserConnection.EntitySchemaManager;
			// Distinct keeps a schema listed twice from being processed twice.
			foreach (Guid schemaUId in schemaUIds.Distinct()) {
				EntitySchema schema = manager.GetInstanceByUId(schemaUId);
				if (schema.IsVirtual || schema.IsDBView) {
					continue;
				}
				ICollection<string> columnsBefore;
				if (GetTableExists(schema.Name)) {
					Dictionary<string, DataValueType> tableColumns = GetTableColumns(schema.Name);
					// The keys reflect the table as read here; UpdateColumns adds columns on the
					// server but never to this dictionary.
					columnsBefore = tableColumns.Keys;
					UpdateColumns(schema, tableColumns, updateColumnTypes);
				} else {
					columnsBefore = new string[0];
					CreateTable(schema);
				}
				if (!actionsConfig.IsSetted(ActionsConfig.SkipConstraintAction)) {
					AddForeignKeys(schema, columnsBefore);
				}
			}
		}

		#endregion

	}

	#endregion

}
