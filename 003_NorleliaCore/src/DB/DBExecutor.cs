namespace Norlelia.Core.DB
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Diagnostics;
	using System.Globalization;
	using global::Common.Logging;
	using Norlelia.Common;

	#region Class: DBExecutor

	/// <summary>
	/// Исполнитель запросов: держит соединение с базой данных и транзакцию пользовательского
	/// подключения, выполняет текст SQL с параметрами.
	/// </summary>
	/// <remarks>
	/// The user connection keeps one executor per <see cref="QueryKind"/> and hands it out from
	/// EnsureDBConnection, usually inside a using block. Every EnsureDBConnection counts one use and
	/// every Dispose releases one; the connection is closed when the last use is released and no
	/// transaction is open. A command started while a reader of this executor is still open (and no
	/// transaction is open) runs on a separate connection, so nested reads work.
	/// </remarks>
	public abstract class DBExecutor : IDisposable
	{
		#region Fields: Private

		private static readonly ILog _sqlLog = LogManager.GetLogger("Sql");
		private DbConnection _connection;
		private DbTransaction _transaction;
		private IDataReader _activeReader;
		private int _useCount;
		private int _transactionLevel;

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Инициализирует исполнитель запросов вида <see cref="QueryKind.Default"/>.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		protected DBExecutor(UserConnection userConnection) : this(userConnection, QueryKind.Default) {
		}

		/// <summary>
		/// Инициализирует исполнитель запросов.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		/// <param name="queryKind">Вид запросов.</param>
		protected DBExecutor(UserConnection userConnection, QueryKind queryKind) {
			UserConnection = userConnection;
			QueryKind = queryKind;
		}

		#endregion

		#region Properties: Public Static

		/// <summary>
		/// Строка подключения к базе данных.
		/// </summary>
		public static string ConnectionString { get; set; }

		/// <summary>
		/// Размер порции при передаче двоичных данных.
		/// </summary>
		public static int BinaryPackageSize { get; set; }

		/// <summary>
		/// Имя схемы базы данных, в которой лежат таблицы (пустое — схема по умолчанию).
		/// </summary>
		public static string CurrentSchemaName { get; set; }

		/// <summary>
		/// Признак записи долгих запросов в журнал "Sql".
		/// </summary>
		public static bool EnableSqlLog { get; set; }

		/// <summary>
		/// Время выполнения запроса (мс), начиная с которого запрос пишется в журнал.
		/// </summary>
		public static int SqlLogQueryTimeElapsedThreshold { get; set; }

		/// <summary>
		/// Количество строк, начиная с которого запрос пишется в журнал.
		/// </summary>
		public static int SqlLogRowsThreshold { get; set; }

		/// <summary>
		/// Настройки сессии базы данных, устанавливаемые при открытии соединения.
		/// </summary>
		public static DBSessionSectionCollection DBSessionSettings { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Подключение пользователя.
		/// </summary>
		public UserConnection UserConnection { get; private set; }

		/// <summary>
		/// Вид запросов исполнителя.
		/// </summary>
		public QueryKind QueryKind { get; private set; }

		/// <summary>
		/// Признак, что сервер поддерживает постраничную выборку OFFSET/FETCH.
		/// </summary>
		public abstract bool IsOffsetPagingFeatureEnabled { get; }

		/// <summary>
		/// Признак открытой транзакции.
		/// </summary>
		public bool IsTransactionOpened {
			get { return _transaction != null; }
		}

		/// <summary>
		/// Уровень вложенности транзакции.
		/// </summary>
		public int TransactionLevel {
			get { return _transactionLevel; }
		}

		#endregion

		#region Methods: Private

		private bool HasActiveReader {
			get { return _activeReader != null && !_activeReader.IsClosed; }
		}

		private DbConnection OpenNewConnection() {
			DbConnection connection = CreateConnection(ConnectionString);
			connection.Open();
			InitializeSession(connection);
			return connection;
		}

		private void InitializeSession(DbConnection connection) {
			if (!string.IsNullOrEmpty(CurrentSchemaName)) {
				ApplySessionSetting(connection, "search_path", CurrentSchemaName);
			}
			DBSessionSectionCollection sessionSettings = DBSessionSettings;
			if (sessionSettings == null) {
				return;
			}
			foreach (DBSessionConfigurationElement setting in sessionSettings) {
				ApplySessionSetting(connection, setting.Key, setting.Value);
			}
		}

		private void CloseConnection() {
			if (_connection == null) {
				return;
			}
			_connection.Dispose();
			_connection = null;
			_activeReader = null;
		}

		/// <summary>
		/// Returns the connection a command runs on. When a reader of this executor is still open and
		/// no transaction is open, a separate connection is opened and <paramref name="isOwnConnection"/>
		/// is set; the caller closes it.
		/// </summary>
		private DbConnection GetCommandConnection(out bool isOwnConnection) {
			isOwnConnection = false;
			if (HasActiveReader && _transaction == null) {
				isOwnConnection = true;
				return OpenNewConnection();
			}
			EnsureConnectionOpened();
			return _connection;
		}

		private void EnsureConnectionOpened() {
			if (_connection == null) {
				_connection = OpenNewConnection();
			} else if (_connection.State != ConnectionState.Open) {
				_connection.Open();
				InitializeSession(_connection);
			}
		}

		private DbCommand CreateCommand(DbConnection connection, string sqlText, QueryParameterCollection parameters) {
			DbCommand command = connection.CreateCommand();
			command.CommandText = sqlText;
			command.CommandTimeout = 0;
			if (ReferenceEquals(connection, _connection) && _transaction != null) {
				command.Transaction = _transaction;
			}
			if (parameters != null) {
				foreach (QueryParameter parameter in parameters) {
					command.Parameters.Add(CreateParameter(command, parameter));
				}
			}
			return command;
		}

		private static void ReadOutputParameters(DbCommand command, QueryParameterCollection parameters) {
			if (parameters == null) {
				return;
			}
			foreach (QueryParameter parameter in parameters) {
				if (parameter.Direction == Common.ParameterDirection.Input) {
					continue;
				}
				DbParameter dbParameter = command.Parameters[parameter.Name];
				object value = dbParameter.Value;
				parameter.Value = value == DBNull.Value ? null : value;
			}
		}

		private static void LogSql(string sqlText, Stopwatch stopwatch, int rowsAffected) {
			if (!EnableSqlLog) {
				return;
			}
			long elapsed = stopwatch.ElapsedMilliseconds;
			if (elapsed >= SqlLogQueryTimeElapsedThreshold
					|| (SqlLogRowsThreshold > 0 && rowsAffected >= SqlLogRowsThreshold)) {
				_sqlLog.InfoFormat("{0} ms, {1} rows: {2}", elapsed, rowsAffected, sqlText);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Создает (не открывая) соединение с базой данных.
		/// </summary>
		/// <param name="connectionString">Строка подключения.</param>
		protected abstract DbConnection CreateConnection(string connectionString);

		/// <summary>
		/// Создает параметр команды по параметру запроса.
		/// </summary>
		/// <param name="command">Команда.</param>
		/// <param name="parameter">Параметр запроса.</param>
		protected abstract DbParameter CreateParameter(DbCommand command, QueryParameter parameter);

		/// <summary>
		/// Устанавливает параметр сессии базы данных на открытом соединении.
		/// </summary>
		protected abstract void ApplySessionSetting(DbConnection connection, string key, string value);

		/// <summary>
		/// Возвращает строку подключения с указанными учетными данными.
		/// </summary>
		protected abstract string GetConnectionString(string userName, string userPassword);

		/// <summary>
		/// Преобразует значение параметра запроса в значение для базы данных.
		/// </summary>
		protected virtual object GetParameterDBValue(QueryParameter parameter) {
			object value = parameter.Value;
			if (value == null) {
				return DBNull.Value;
			}
			DBTypeConverter typeConverter = UserConnection == null ? null : UserConnection.DBTypeConverter;
			return typeConverter == null ? value : typeConverter.ValueToDBValue(value) ?? DBNull.Value;
		}

		/// <summary>
		/// Освобождает одно использование исполнителя.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!disposing) {
				return;
			}
			if (_useCount > 0) {
				_useCount--;
			}
			if (_useCount == 0 && _transaction == null && !HasActiveReader) {
				CloseConnection();
			}
		}

		#endregion

		#region Methods: Public Static

		/// <summary>
		/// Проверяет, что база данных отвечает на запрос.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		/// <returns>true, если запрос выполнен.</returns>
		public static bool PingDB(UserConnection userConnection) {
			try {
				using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
					dbExecutor.ExecuteScalar<int>("SELECT 1");
				}
				return true;
			} catch (DbException) {
				return false;
			}
		}

		/// <summary>
		/// Проверяет вход в базу данных с указанными учетными данными; при ошибке входа бросает
		/// исключение сервера базы данных.
		/// </summary>
		public static void PingDB(UserConnection userConnection, string userName, string userPassword) {
			var executor = (DBExecutor)Activator.CreateInstance(userConnection.DBExecutorType, userConnection);
			string connectionString = executor.GetConnectionString(userName, userPassword);
			using (DbConnection connection = executor.CreateConnection(connectionString)) {
				connection.Open();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Открывает соединение (если оно закрыто) и отмечает одно использование исполнителя; каждое
		/// использование освобождается вызовом <see cref="Dispose()"/>.
		/// </summary>
		public void EnsureDBConnection() {
			EnsureConnectionOpened();
			_useCount++;
		}

		/// <summary>
		/// Возвращает исполнитель для виртуального пользователя: запросы виртуального пользователя
		/// идут по тому же соединению.
		/// </summary>
		public virtual DBExecutor GetVirtualExecutor() {
			return this;
		}

		/// <summary>
		/// Начинает транзакцию или входит во вложенный уровень уже открытой.
		/// </summary>
		public void StartTransaction() {
			StartTransaction(IsolationLevel.ReadCommitted);
		}

		/// <summary>
		/// Начинает транзакцию с указанным уровнем изоляции или входит во вложенный уровень уже открытой.
		/// </summary>
		public void StartTransaction(IsolationLevel isolationLevel) {
			if (_transaction == null) {
				EnsureConnectionOpened();
				_transaction = _connection.BeginTransaction(isolationLevel);
				_transactionLevel = 0;
			}
			_transactionLevel++;
		}

		/// <summary>
		/// Завершает уровень транзакции; транзакция фиксируется на внешнем уровне.
		/// </summary>
		public void CommitTransaction() {
			if (_transaction == null) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"DBExecutor.Exception.TransactionNotStarted"));
			}
			_transactionLevel--;
			if (_transactionLevel > 0) {
				return;
			}
			try {
				_transaction.Commit();
			} finally {
				_transaction.Dispose();
				_transaction = null;
				_transactionLevel = 0;
			}
		}

		/// <summary>
		/// Откатывает транзакцию целиком, на любом уровне вложенности.
		/// </summary>
		public void RollbackTransaction() {
			if (_transaction == null) {
				return;
			}
			try {
				if (_transaction.Connection != null) {
					_transaction.Rollback();
				}
			} finally {
				_transaction.Dispose();
				_transaction = null;
				_transactionLevel = 0;
			}
		}

		/// <summary>
		/// Выполняет текст SQL.
		/// </summary>
		/// <returns>Количество обработанных строк.</returns>
		public int Execute(string sqlText) {
			return Execute(sqlText, null);
		}

		/// <summary>
		/// Выполняет текст SQL с параметрами.
		/// </summary>
		/// <returns>Количество обработанных строк.</returns>
		public int Execute(string sqlText, QueryParameterCollection parameters) {
			bool isOwnConnection;
			DbConnection connection = GetCommandConnection(out isOwnConnection);
			try {
				using (DbCommand command = CreateCommand(connection, sqlText, parameters)) {
					Stopwatch stopwatch = Stopwatch.StartNew();
					int result = command.ExecuteNonQuery();
					LogSql(sqlText, stopwatch, result);
					ReadOutputParameters(command, parameters);
					return result;
				}
			} finally {
				if (isOwnConnection) {
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Выполняет текст SQL и возвращает объект чтения данных.
		/// </summary>
		public IDataReader ExecuteReader(string sqlText) {
			return ExecuteReader(sqlText, null);
		}

		/// <summary>
		/// Выполняет текст SQL с параметрами и возвращает объект чтения данных.
		/// </summary>
		public IDataReader ExecuteReader(string sqlText, QueryParameterCollection parameters) {
			bool isOwnConnection;
			DbConnection connection = GetCommandConnection(out isOwnConnection);
			try {
				using (DbCommand command = CreateCommand(connection, sqlText, parameters)) {
					Stopwatch stopwatch = Stopwatch.StartNew();
					IDataReader reader = isOwnConnection
						? command.ExecuteReader(CommandBehavior.CloseConnection)
						: command.ExecuteReader();
					LogSql(sqlText, stopwatch, -1);
					if (!isOwnConnection) {
						_activeReader = reader;
					}
					return reader;
				}
			} catch {
				if (isOwnConnection) {
					connection.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// Выполняет текст SQL и возвращает первую колонку первой строки.
		/// </summary>
		public TResult ExecuteScalar<TResult>(string sqlText) {
			return ExecuteScalar<TResult>(sqlText, null);
		}

		/// <summary>
		/// Выполняет текст SQL с параметрами и возвращает первую колонку первой строки, приведенную к
		/// <typeparamref name="TResult"/> (null и DBNull дают значение по умолчанию).
		/// </summary>
		public TResult ExecuteScalar<TResult>(string sqlText, QueryParameterCollection parameters) {
			bool isOwnConnection;
			DbConnection connection = GetCommandConnection(out isOwnConnection);
			try {
				using (DbCommand command = CreateCommand(connection, sqlText, parameters)) {
					Stopwatch stopwatch = Stopwatch.StartNew();
					object value = command.ExecuteScalar();
					LogSql(sqlText, stopwatch, 1);
					ReadOutputParameters(command, parameters);
					return ConvertScalar<TResult>(value);
				}
			} finally {
				if (isOwnConnection) {
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Приводит значение, прочитанное из базы данных, к типу <typeparamref name="TResult"/>.
		/// </summary>
		public static TResult ConvertScalar<TResult>(object value) {
			if (value == null || value == DBNull.Value) {
				return default(TResult);
			}
			if (value is TResult) {
				return (TResult)value;
			}
			Type type = Nullable.GetUnderlyingType(typeof(TResult)) ?? typeof(TResult);
			object result;
			if (type == typeof(Guid)) {
				result = value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
			} else if (type.IsEnum) {
				result = Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			} else if (type == typeof(string)) {
				result = Convert.ToString(value, CultureInfo.InvariantCulture);
			} else {
				result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			return (TResult)result;
		}

		/// <summary>
		/// Проверяет сценарий SQL: выполняет его в транзакции на отдельном соединении и откатывает.
		/// </summary>
		/// <param name="sqlText">Текст сценария.</param>
		/// <param name="exceptionMessage">Сообщение сервера при ошибке.</param>
		/// <returns>true, если сценарий выполнен без ошибок.</returns>
		public bool ValidateBatches(string sqlText, out string exceptionMessage) {
			exceptionMessage = null;
			using (DbConnection connection = OpenNewConnection()) {
				using (DbTransaction transaction = connection.BeginTransaction()) {
					try {
						using (DbCommand command = connection.CreateCommand()) {
							command.Transaction = transaction;
							command.CommandText = sqlText;
							command.ExecuteNonQuery();
						}
						return true;
					} catch (DbException e) {
						exceptionMessage = e.Message;
						return false;
					} finally {
						transaction.Rollback();
					}
				}
			}
		}

		/// <summary>
		/// Откатывает открытую транзакцию и закрывает соединение.
		/// </summary>
		public void Close() {
			RollbackTransaction();
			CloseConnection();
			_useCount = 0;
		}

		/// <summary>
		/// Освобождает одно использование исполнителя (см. <see cref="EnsureDBConnection"/>).
		/// </summary>
		public void Dispose() {
			Dispose(true);
		}

		#endregion
	}

	#endregion
}
