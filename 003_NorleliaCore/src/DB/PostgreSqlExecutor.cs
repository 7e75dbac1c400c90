/*
 * Runs queries on PostgreSQL through Npgsql. It creates NpgsqlConnection objects and builds
 * NpgsqlParameter objects from QueryParameter values. It also applies session settings with
 * set_config and derives connection strings for other credentials. CreateParameter reads whole
 * streams into bytes and turns enums into integers. For DBNull values it sets an explicit server
 * type taken from the parameter's type name.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Data.Common;
	using System.IO;
	using Norlelia.Common;
	using Npgsql;
	using NpgsqlTypes;

	#region Class: PostgreSqlExecutor

	/// <summary>
	/// Исполнитель запросов для PostgreSQL (Npgsql).
	/// </summary>
	public class PostgreSqlExecutor : DBExecutor
	{
		#region Constructors: Public

		/// <summary>
		/// Инициализирует исполнитель запросов вида <see cref="QueryKind.Default"/>.
		/// </summary>
		public PostgreSqlExecutor(UserConnection userConnection) : base(userConnection) {
		}

		/// <summary>
		/// Инициализирует исполнитель запросов.
		/// </summary>
		public PostgreSqlExecutor(UserConnection userConnection, QueryKind queryKind)
			: base(userConnection, queryKind) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// PostgreSQL поддерживает OFFSET/FETCH.
		/// </summary>
		public override bool IsOffsetPagingFeatureEnabled {
			get { return true; }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Maps the data value type names the code passes with parameters to the server types, so a
		/// null value is still sent with its type.
		/// </summary>
		private static NpgsqlDbType? GetNpgsqlDbType(QueryParameter parameter) {
			// An explicit ValueTypeName wins, and the name of ValueType is only the fallback.
			string typeName = parameter.ValueTypeName;
			if (string.IsNullOrEmpty(typeName) && parameter.ValueType != null) {
				typeName = parameter.ValueType.Name;
			}
			if (string.IsNullOrEmpty(typeName)) {
				return null;
			}
			if (typeName == "Guid" || typeName == "Lookup") {
				return NpgsqlDbType.Uuid;
			}
			if (typeName == "Integer") {
				return NpgsqlDbType.Integer;
			}
			if (typeName == "Boolean") {
				return NpgsqlDbType.Boolean;
			}
			if (typeName == "Binary" || typeName == "Image") {
				return NpgsqlDbType.Bytea;
			}
			if (typeName == "DateTime" || typeName == "Date" || typeName == "Time") {
				return NpgsqlDbType.Timestamp;
			}
			// Any name starting with Float, as well as Money, maps to numeric. This check comes
			// before the Text test.
			if (typeName.StartsWith("Float", StringComparison.Ordinal) || typeName == "Money") {
				return NpgsqlDbType.Numeric;
			}
			// A name containing Text anywhere, such as MediumText, maps to text.
			if (typeName.IndexOf("Text", StringComparison.Ordinal) >= 0) {
				return NpgsqlDbType.Text;
			}
			// An unknown name leaves NpgsqlDbType unset, so Npgsql decides the type itself.
			return null;
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override DbConnection CreateConnection(string connectionString) {
			return new NpgsqlConnection(connectionString);
		}

		/// <inheritdoc />
		protected override DbParameter CreateParameter(DbCommand command, QueryParameter parameter) {
			var dbParameter = new NpgsqlParameter {
				ParameterName = parameter.Name
			};
			object value = GetParameterDBValue(parameter);
			var stream = value as Stream;
			if (stream != null) {
				// The value is the whole stream, also one just written (PersistentStoreDBProvider's serialized value).
				if (stream.CanSeek) {
					// A non-seekable stream is read from its current position only.
					stream.Position = 0;
				}
				value = stream.ReadAllBytes();
			}
			if (value is Enum) {
				value = Convert.ToInt32(value);
			}
			// Non-null values keep the type Npgsql infers from their CLR type. Only DBNull, which
			// carries no type, gets one from the parameter's type name.
			if (value == DBNull.Value) {
				NpgsqlDbType? dbType = GetNpgsqlDbType(parameter);
				if (dbType.HasValue) {
					dbParameter.NpgsqlDbType = dbType.Value;
				}
			}
			dbParameter.Value = value;
			// Input needs no branch, as it is the NpgsqlParameter default.
			switch (parameter.Direction) {
				case Common.ParameterDirection.Output:
					dbParameter.Direction = System.Data.ParameterDirection.Output;
					break;
				case Common.ParameterDirection.InputOutput:
					dbParameter.Direction = System.Data.ParameterDirection.InputOutput;
					break;
			}
			return dbParameter;
		}

		/// <inheritdoc />
		protected override void ApplySessionSetting(DbConnection connection, string key, string value) {
			using (DbCommand command = connection.CreateCommand()) {
				// The key and value go in as parameters, not text. The false argument makes
				// set_config keep the setting for the whole session rather than only the current
				// transaction.
				command.CommandText = "SELECT set_config(@key, @value, false)";
				command.Parameters.Add(new NpgsqlParameter("key", key));
				command.Parameters.Add(new NpgsqlParameter("value", value));
				command.ExecuteNonQuery();
			}
		}

		/// <inheritdoc />
		protected override string GetConnectionString(string userName, string userPassword) {
			// Starts from the executor's own connection string, so host, database and other
			// options are kept and only the credentials change.
			var builder = new NpgsqlConnectionStringBuilder(ConnectionString) {
				Username = userName,
				Password = userPassword
			};
			return builder.ConnectionString;
		}

		#endregion
	}

	#endregion
}
