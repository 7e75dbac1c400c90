namespace Norlelia.Core.DB
{
	using System;
	using System.Data;
	using System.Text;
	using Norlelia.Common;

	#region Class: Select

	/// <summary>
	/// Запрос на выборку данных (SELECT). Колонки, источник, соединения, условия, сортировка,
	/// группировка и объединения задаются цепочкой вызовов; текст SQL строит <see cref="DBEngine"/>.
	/// </summary>
	public class Select : Query, IDBReadableCommand
	{
		#region Fields: Private

		private QueryColumnExpressionCollection _columns;

		/// <summary>
		/// The expression that <see cref="As"/> names: the last added column, or the source right
		/// after <see cref="From(string)"/>.
		/// </summary>
		private IQueryExpression _lastExpression;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый запрос без подключения; текст такого запроса строится через
		/// <see cref="QuerySqlTextBuilder"/>.
		/// </summary>
		public Select() {
		}

		/// <summary>
		/// Инициализирует новый запрос на выборку.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		public Select(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		/// <summary>
		/// Инициализирует копию запроса на выборку.
		/// </summary>
		/// <param name="source">Запрос-источник.</param>
		public Select(Select source) : base(source) {
			if (source._columns != null) {
				_columns = new QueryColumnExpressionCollection(source._columns);
			}
			if (source.SourceExpression != null) {
				SourceExpression = new QuerySourceExpression(source.SourceExpression);
			}
			IsDistinct = source.IsDistinct;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Колонки выборки.
		/// </summary>
		public QueryColumnExpressionCollection Columns {
			get { return _columns ?? (_columns = new QueryColumnExpressionCollection()); }
		}

		/// <summary>
		/// Признак наличия колонок выборки.
		/// </summary>
		public bool HasColumns {
			get { return _columns != null && _columns.Count > 0; }
		}

		/// <summary>
		/// Источник данных (FROM).
		/// </summary>
		public QuerySourceExpression SourceExpression { get; set; }

		/// <summary>
		/// Признак выборки только различающихся строк (DISTINCT).
		/// </summary>
		public bool IsDistinct { get; set; }

		#endregion

		#region Methods: Private

		private Select AddColumn(QueryColumnExpression expression) {
			Columns.Add(expression);
			_lastExpression = expression;
			return this;
		}

		private Select SetSource(QuerySourceExpression sourceExpression) {
			SourceExpression = sourceExpression;
			_lastExpression = sourceExpression;
			return this;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Добавляет колонку источника.
		/// </summary>
		public Select Column(string sourceColumnAlias) {
			return AddColumn(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет колонку указанного источника.
		/// </summary>
		public Select Column(string sourceAlias, string sourceColumnAlias) {
			return AddColumn(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет подзапрос как колонку.
		/// </summary>
		public Select Column(Select subSelect) {
			return AddColumn(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Добавляет подзапрос как колонку.
		/// </summary>
		public Select Column(Query subSelectQuery) {
			return AddColumn(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет параметр как колонку.
		/// </summary>
		public Select Column(QueryParameter parameter) {
			return AddColumn(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Добавляет выражение CASE как колонку.
		/// </summary>
		public Select Column(QueryCase queryCase) {
			return AddColumn(new QueryColumnExpression(queryCase));
		}

		/// <summary>
		/// Добавляет функцию как колонку.
		/// </summary>
		public Select Column(QueryFunction queryFunction) {
			return AddColumn(new QueryColumnExpression(queryFunction));
		}

		/// <summary>
		/// Добавляет выражение колонки.
		/// </summary>
		public Select Column(QueryColumnExpression columnExpression) {
			return AddColumn(columnExpression);
		}

		/// <summary>
		/// Добавляет выражение колонки.
		/// </summary>
		public Select Column(IQueryColumnExpressionConvertible expression) {
			return AddColumn(expression.GetQueryColumnExpression());
		}

		/// <summary>
		/// Задает псевдоним последней добавленной колонки или источника.
		/// </summary>
		/// <param name="alias">Псевдоним.</param>
		public Select As(string alias) {
			if (_lastExpression == null) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"Select.Exception.NoExpressionForAlias"));
			}
			_lastExpression.Alias = alias;
			return this;
		}

		/// <summary>
		/// Задает таблицу-источник.
		/// </summary>
		public Select From(string schemaName) {
			return SetSource(new QuerySourceExpression(schemaName));
		}

		/// <summary>
		/// Задает подзапрос-источник.
		/// </summary>
		public Select From(Select subSelect) {
			return SetSource(new QuerySourceExpression(subSelect));
		}

		/// <summary>
		/// Задает подзапрос-источник.
		/// </summary>
		public Select From(Query subSelectQuery) {
			return SetSource(new QuerySourceExpression(subSelectQuery));
		}

		/// <summary>
		/// Задает выражение источника.
		/// </summary>
		public Select From(QuerySourceExpression sourceExpression) {
			return SetSource(sourceExpression);
		}

		/// <summary>
		/// Включает выборку только различающихся строк.
		/// </summary>
		public Select Distinct() {
			IsDistinct = true;
			return this;
		}

		/// <summary>
		/// Ограничивает количество выбираемых строк.
		/// </summary>
		/// <param name="rowCount">Количество строк; -1 — без ограничения.</param>
		public Select Top(int rowCount) {
			RowCount = rowCount;
			return this;
		}

		/// <summary>
		/// Возвращает параметры, используемые запросом: колонки, источник, соединения, условия,
		/// группировка, сортировка и объединения.
		/// </summary>
		public override QueryParameterCollection GetUsingParameters() {
			var result = new QueryParameterCollection {
				ParentParametrizedQuery = this
			};
			if (HasColumns) {
				QueryParameterUtilities.AddUsingParameters(Columns, result);
			}
			QueryParameterUtilities.AddUsingParameters(SourceExpression, result);
			if (HasJoins) {
				QueryParameterUtilities.AddUsingParameters(Joins, result);
			}
			result.AddRangeIfNotExists(base.GetUsingParameters());
			if (HasGroupByItems) {
				QueryParameterUtilities.AddUsingParameters(GroupByItems, result);
			}
			return result;
		}

		/// <inheritdoc />
		public override string GetSqlText() {
			if (IsCacheEnabled && CachedSqlText != null) {
				return CachedSqlText;
			}
			InitializeParameters();
			string sqlText = DBEngine.GetQuerySqlText(this);
			if (IsCacheEnabled) {
				CachedSqlText = sqlText;
			}
			return sqlText;
		}

		/// <inheritdoc />
		public override void BuildSqlText(StringBuilder sb) {
			InitializeParameters();
			DBEngine.BuildQuerySqlText(sb, this);
		}

		/// <inheritdoc />
		public override object Clone() {
			return new Select(this);
		}

		/// <summary>
		/// Выполняет запрос и возвращает объект чтения данных.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запросов.</param>
		public IDataReader ExecuteReader(DBExecutor dbExecutor) {
			string sqlText = GetSqlText();
			return HasParameters ? dbExecutor.ExecuteReader(sqlText, Parameters) : dbExecutor.ExecuteReader(sqlText);
		}

		/// <summary>
		/// Выполняет запрос на собственном подключении и передает объект чтения данных действию для каждой строки.
		/// </summary>
		/// <param name="readAction">Действие чтения строки; вызывается один раз для каждой прочитанной строки.</param>
		public void ExecuteReader(Action<IDataReader> readAction) {
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				using (IDataReader reader = ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						readAction(reader);
					}
				}
			}
		}

		/// <summary>
		/// Выполняет запрос и возвращает первую колонку первой строки.
		/// </summary>
		public TResult ExecuteScalar<TResult>() {
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				return ExecuteScalar<TResult>(dbExecutor);
			}
		}

		/// <summary>
		/// Выполняет запрос и возвращает первую колонку первой строки.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запросов.</param>
		public TResult ExecuteScalar<TResult>(DBExecutor dbExecutor) {
			string sqlText = GetSqlText();
			return HasParameters
				? dbExecutor.ExecuteScalar<TResult>(sqlText, Parameters)
				: dbExecutor.ExecuteScalar<TResult>(sqlText);
		}

		#endregion
	}

	#endregion
}
