namespace Norlelia.Core.DB
{
	using System;
	using System.Data;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Запрос с кэшированием текста SQL.
	/// </summary>
	public interface ICacheableQuery
	{
		/// <summary>
		/// Признак включения кэширования.
		/// </summary>
		bool IsCacheEnabled
		{
			// When this is false, the cached SQL text should not be relied on.
			get; set;
		}

		/// <summary>
		/// Кэшированный текст SQL.
		/// </summary>
		string CachedSqlText
		{
			// Stale once the query changes; ResetCachedSqlText clears it.
			get; set;
		}

		/// <summary>
		/// Сбрасывает кэшированный текст SQL.
		/// </summary>
		void ResetCachedSqlText();
	}

	/// <summary>
	/// Действие над колонкой.
	/// </summary>
	public interface IColumnAction
	{
		/// <summary>
		/// Колонка схемы объекта.
		/// </summary>
		EntitySchemaColumn EntitySchemaColumn
		{
			get; set;
		}

		/// <summary>
		/// Имя колонки.
		/// </summary>
		string ColumnName
		{
			get;
		}

		/// <summary>
		/// Заголовок колонки.
		/// </summary>
		string ColumnCaption
		{
			get;
		}
	}

	/// <summary>
	/// Модификатор строки подключения.
	/// </summary>
	internal interface IConnectionModifier
	{
		/// <summary>
		/// Возвращает измененную строку подключения.
		/// </summary>
		/// <param name="initialConnectionString">Исходная строка подключения.</param>
		/// <param name="queryKind">Вид запроса.</param>
		string GetModifiedConnectionString(string initialConnectionString, QueryKind queryKind);
	}

	/// <summary>
	/// Команда БД.
	/// </summary>
	public interface IDBCommand
	{
		/// <summary>
		/// Выполняет команду.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запросов.</param>
		int Execute(DBExecutor dbExecutor);

		/// <summary>
		/// Выполняет команду.
		/// </summary>
		int Execute();
	}

	/// <summary>
	/// Команда БД, возвращающая данные.
	/// </summary>
	public interface IDBReadableCommand
	{
		/// <summary>
		/// Выполняет команду и возвращает объект чтения данных.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запросов.</param>
		IDataReader ExecuteReader(DBExecutor dbExecutor);

		/// <summary>
		/// Выполняет команду и возвращает скалярное значение.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запросов.</param>
		TResult ExecuteScalar<TResult>(DBExecutor dbExecutor);

		/// <summary>
		/// Выполняет команду и возвращает скалярное значение.
		/// </summary>
		TResult ExecuteScalar<TResult>();
	}

	/// <summary>
	/// Проверка прав на операции.
	/// </summary>
	internal interface IOperationRightsChecker
	{
		/// <summary>
		/// Проверяет право на выполнение операции для указанного пользователя или роли.
		/// </summary>
		/// <param name="code">Код операции.</param>
		/// <param name="adminUnitId">Идентификатор пользователя или роли.</param>
		bool GetCanExecuteOperation(string code, Guid adminUnitId);

		/// <summary>
		/// Проверяет право на выполнение операции.
		/// </summary>
		/// <param name="code">Код операции.</param>
		bool GetCanExecuteOperation(string code);
	}

	/// <summary>
	/// Параметризованный запрос.
	/// </summary>
	public interface IParametrizedQuery : ISqlGenerating
	{
		/// <summary>
		/// Параметры запроса.
		/// </summary>
		QueryParameterCollection Parameters
		{
			get;
		}

		/// <summary>
		/// Признак наличия параметров.
		/// </summary>
		bool HasParameters
		{
			// A separate flag from Parameters, so the collection need not be inspected.
			get;
		}

		/// <summary>
		/// Признак построения параметров как значений.
		/// </summary>
		bool BuildParametersAsValue
		{
			// When true, parameters are built as values rather than as placeholders.
			get; set;
		}

		/// <summary>
		/// Возвращает используемые параметры.
		/// </summary>
		QueryParameterCollection GetUsingParameters();

		/// <summary>
		/// Сбрасывает параметры.
		/// </summary>
		void ResetParameters();

		/// <summary>
		/// Инициализирует параметры.
		/// </summary>
		void InitializeParameters();
	}

	/// <summary>
	/// Объект, преобразуемый в выражение колонки запроса.
	/// </summary>
	public interface IQueryColumnExpressionConvertible
	{
		/// <summary>
		/// Возвращает выражение колонки запроса.
		/// </summary>
		QueryColumnExpression GetQueryColumnExpression();
	}

	/// <summary>
	/// Сборщик выражений колонок запроса.
	/// </summary>
	public interface IQueryColumnExpressionsCollector
	{
		/// <summary>
		/// Возвращает выражения колонок запроса.
		/// </summary>
		QueryColumnExpressionCollection GetQueryColumnExpressions();
	}

	/// <summary>
	/// Исполнитель запросов.
	/// </summary>
	internal interface IQueryExecutor
	{
		/// <summary>
		/// Выполняет запрос на выборку и читает результат.
		/// </summary>
		/// <param name="select">Запрос на выборку.</param>
		/// <param name="readAction">Действие чтения.</param>
		void ExecuteReader(Select select, Action<IDataReader> readAction);

		/// <summary>
		/// Выполняет текст SQL с параметрами и читает результат.
		/// </summary>
		/// <param name="sqlText">Текст SQL.</param>
		/// <param name="parameters">Параметры запроса.</param>
		/// <param name="readAction">Действие чтения.</param>
		void ExecuteReader(string sqlText, QueryParameterCollection parameters, Action<IDataReader> readAction);

		/// <summary>
		/// Выполняет запрос на вставку.
		/// </summary>
		/// <param name="insert">Запрос на вставку.</param>
		int Execute(Insert insert);

		/// <summary>
		/// Выполняет запрос на обновление.
		/// </summary>
		/// <param name="update">Запрос на обновление.</param>
		int Execute(Update update);

		/// <summary>
		/// Выполняет запрос на удаление.
		/// </summary>
		/// <param name="delete">Запрос на удаление.</param>
		int Execute(Delete delete);

		/// <summary>
		/// Выполняет запрос на выборку и возвращает скалярное значение.
		/// </summary>
		/// <param name="select">Запрос на выборку.</param>
		TResult ExecuteScalar<TResult>(Select select);
	}

	/// <summary>
	/// Выражение запроса.
	/// </summary>
	public interface IQueryExpression
	{
		/// <summary>
		/// Псевдоним выражения.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Alias",
			Justification = "Соответствует спецификации")]
		string Alias
		{
			// The name clashes with a reserved word in some languages; the attribute suppresses
			// the analyzer warning about it.
			get; set;
		}
	}
}
