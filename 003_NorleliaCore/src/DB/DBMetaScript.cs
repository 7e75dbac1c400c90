namespace Norlelia.Core.DB
{
	using System;
	using System.Data;
	using System.Text;
	using Norlelia.Common;

	#region Class: DBMetaScript

	/// <summary>
	/// Чтение структуры таблиц базы данных (PostgreSQL): колонки, внешние ключи, индексы,
	/// первичный ключ.
	/// </summary>
	public class DBMetaScript
	{
		#region Constants: Private

		private const string DefaultDBSchemaName = "public";

		private const string DBSchemaNameParameterName = "DBSchemaName";

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Подключение пользователя.
		/// </summary>
		protected UserConnection UserConnection { get; private set; }

		/// <summary>
		/// Имя схемы базы данных, в которой лежат таблицы.
		/// </summary>
		protected string DBSchemaName {
			get {
				string schemaName = DBExecutor.CurrentSchemaName;
				return string.IsNullOrEmpty(schemaName) ? DefaultDBSchemaName : schemaName;
			}
		}

		#endregion

		#region Methods: Private

		private static int GetInt(IDataReader dataReader, string columnName) {
			object value = dataReader[columnName];
			return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
		}

		private static string GetTypeSqlText(DataValueType dataValueType, DBEngine dbEngine) {
			var dbDataValueType = dataValueType as DBDataValueType;
			if (dbDataValueType == null) {
				return dataValueType == null || dataValueType.ValueType == null
					? null
					: dataValueType.ValueType.FullName;
			}
			var sb = new StringBuilder();
			dbDataValueType.BuildSqlText(sb, dbEngine);
			return sb.ToString();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Инициализирует чтение структуры для подключения пользователя.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		public virtual void Initialize(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		/// <summary>
		/// Добавляет в запрос параметр @DBSchemaName — имя схемы базы данных.
		/// </summary>
		public void AddDBSchemaNameParameter(CustomQuery query) {
			query.WithParameter(DBSchemaNameParameterName, DBSchemaName);
		}

		/// <summary>
		/// Создает тип данных по строке запроса колонок (<see cref="DBEngine.GetColumnListQuerySqlText"/>);
		/// для типа сервера, которому нет типа данных, возвращает null.
		/// </summary>
		public DataValueType CreateDBDataValueType(IDataReader columnsDataReader) {
			string dataType = columnsDataReader.GetColumnValue<string>("DATA_TYPE");
			DataValueTypeManager manager = UserConnection.DataValueTypeManager;
			switch (dataType) {
				case "character varying":
				case "character":
					return new TextDataValueType(manager) {
						Size = GetInt(columnsDataReader, "DATA_LENGTH")
					};
				case "text":
					return new TextDataValueType(manager);
				case "integer":
				case "smallint":
				case "bigint":
					return new IntegerDataValueType(manager);
				case "numeric":
				case "double precision":
				case "real":
					return new FloatDataValueType(manager) {
						Size = GetInt(columnsDataReader, "DATA_PRECISION"),
						Precision = GetInt(columnsDataReader, "DATA_SCALE")
					};
				case "uuid":
					return manager.GetInstanceByName("Guid");
				case "boolean":
					return manager.GetInstanceByName("Boolean");
				case "date":
					return manager.GetInstanceByName("Date");
				case "time without time zone":
					return manager.GetInstanceByName("Time");
				case "bytea":
					return manager.GetInstanceByName("Binary");
				case "timestamp without time zone":
					return manager.GetInstanceByName("DateTime");
				default:
					return null;
			}
		}

		/// <summary>
		/// Сравнивает тип колонки схемы с типом колонки таблицы по типу базы данных, который они
		/// задают.
		/// </summary>
		public bool GetIsDataValueTypeEquals(DataValueType dataValueType, DataValueType dbDataValueType) {
			DBEngine dbEngine = UserConnection.DBEngine;
			return string.Equals(GetTypeSqlText(dataValueType, dbEngine), GetTypeSqlText(dbDataValueType, dbEngine),
				StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Возвращает объект чтения внешних ключей таблицы: PARENT_COLUMN_NAME,
		/// REFERENCED_TABLE_NAME, DELETE_RULE.
		/// </summary>
		public IDataReader GetForeignKeysDataReader(DBExecutor dbExecutor, string schemaName) {
			var query = new CustomQuery(UserConnection,
				"SELECT kcu.column_name AS \"PARENT_COLUMN_NAME\", ccu.table_name AS \"REFERENCED_TABLE_NAME\"," +
				" rc.delete_rule AS \"DELETE_RULE\"" +
				" FROM information_schema.referential_constraints rc" +
				" INNER JOIN information_schema.key_column_usage kcu" +
				" ON kcu.constraint_schema = rc.constraint_schema AND kcu.constraint_name = rc.constraint_name" +
				" INNER JOIN information_schema.constraint_column_usage ccu" +
				" ON ccu.constraint_schema = rc.unique_constraint_schema AND ccu.constraint_name = rc.unique_constraint_name" +
				" WHERE kcu.table_schema = @DBSchemaName AND kcu.table_name = @EntitySchemaName")
				.WithParameter("EntitySchemaName", schemaName);
			AddDBSchemaNameParameter(query);
			return query.ExecuteReader(dbExecutor);
		}

		/// <summary>
		/// Признак каскадного удаления для строки внешнего ключа.
		/// </summary>
		public bool GetIsForeignKeyCascade(IDataReader dataReader) {
			return string.Equals(dataReader.GetColumnValue<string>("DELETE_RULE"), "CASCADE",
				StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Признак уникальности индекса для строки запроса индексов.
		/// </summary>
		public bool GetIsIndexUnique(IDataReader dataReader) {
			object value = dataReader["IS_UNIQUE"];
			return value is bool && (bool)value;
		}

		/// <summary>
		/// Возвращает имя колонки первичного ключа таблицы или null.
		/// </summary>
		public string GetPrimaryColumnName(string schemaName) {
			var query = new CustomQuery(UserConnection,
				"SELECT kcu.column_name FROM information_schema.table_constraints tc" +
				" INNER JOIN information_schema.key_column_usage kcu" +
				" ON kcu.constraint_schema = tc.constraint_schema AND kcu.constraint_name = tc.constraint_name" +
				" WHERE tc.constraint_type = 'PRIMARY KEY' AND tc.table_schema = @DBSchemaName" +
				" AND tc.table_name = @EntitySchemaName")
				.WithParameter("EntitySchemaName", schemaName);
			AddDBSchemaNameParameter(query);
			return query.ExecuteScalar<string>();
		}

		#endregion
	}

	#endregion
}
