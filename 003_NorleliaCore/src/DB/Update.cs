namespace Norlelia.Core.DB
{
	using System.Text;

	#region Class: Update

	/// <summary>
	/// Запрос на изменение данных (UPDATE). Изменяемые колонки задаются методами Set, строки —
	/// условиями Where/And/Or; текст SQL строит <see cref="DBEngine"/>.
	/// </summary>
	public class Update : Query, IDBCommand
	{
		#region Fields: Private

		private readonly ModifyQueryColumnValueCollection _columnValues = new ModifyQueryColumnValueCollection();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует запрос на изменение таблицы без подключения; подключение задается
		/// перед выполнением.
		/// </summary>
		/// <param name="schemaName">Имя изменяемой таблицы.</param>
		public Update(string schemaName) {
			Source = new ModifyQuerySource(schemaName);
		}

		/// <summary>
		/// Инициализирует запрос на изменение данных.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		public Update(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		/// <summary>
		/// Инициализирует запрос на изменение таблицы.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		/// <param name="schemaName">Имя изменяемой таблицы.</param>
		public Update(UserConnection userConnection, string schemaName) : this(userConnection) {
			Source = new ModifyQuerySource(schemaName);
		}

		/// <summary>
		/// Инициализирует копию запроса на изменение данных.
		/// </summary>
		/// <param name="source">Запрос-источник.</param>
		public Update(Update source) : base(source) {
			if (source.Source != null) {
				Source = new ModifyQuerySource(source.Source);
			}
			_columnValues = new ModifyQueryColumnValueCollection(source.ColumnValues);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Изменяемая таблица.
		/// </summary>
		public ModifyQuerySource Source { get; set; }

		/// <summary>
		/// Новые значения колонок.
		/// </summary>
		public ModifyQueryColumnValueCollection ColumnValues {
			get { return _columnValues; }
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override string GetSqlText() {
			InitializeParameters();
			return DBEngine.GetQuerySqlText(this);
		}

		/// <inheritdoc />
		public override void BuildSqlText(StringBuilder sb) {
			InitializeParameters();
			DBEngine.BuildQuerySqlText(sb, this);
		}

		/// <inheritdoc />
		public override object Clone() {
			return new Update(this);
		}

		/// <summary>
		/// Возвращает параметры запроса: сначала значений колонок, затем условий.
		/// </summary>
		public override QueryParameterCollection GetUsingParameters() {
			var result = new QueryParameterCollection {
				ParentParametrizedQuery = this
			};
			QueryParameterUtilities.AddUsingParameters(ColumnValues, result);
			result.AddRangeIfNotExists(base.GetUsingParameters());
			return result;
		}

		/// <summary>
		/// Устанавливает значение колонки из подзапроса.
		/// </summary>
		public Update Set(string sourceColumnAlias, Select subSelect) {
			ColumnValues.Add(sourceColumnAlias, new QueryColumnExpression(subSelect));
			return this;
		}

		/// <summary>
		/// Устанавливает значение колонки из подзапроса.
		/// </summary>
		public Update Set(string sourceColumnAlias, Query subSelectQuery) {
			ColumnValues.Add(sourceColumnAlias, new QueryColumnExpression(subSelectQuery));
			return this;
		}

		/// <summary>
		/// Устанавливает значение колонки из выражения.
		/// </summary>
		public Update Set(string sourceColumnAlias, QueryColumnExpression columnExpression) {
			ColumnValues.Add(sourceColumnAlias, columnExpression);
			return this;
		}

		/// <summary>
		/// Устанавливает значение колонки из выражения.
		/// </summary>
		public Update Set(string sourceColumnAlias, IQueryColumnExpressionConvertible expression) {
			ColumnValues.Add(sourceColumnAlias, expression);
			return this;
		}

		/// <summary>
		/// Устанавливает значение колонки из параметра.
		/// </summary>
		public Update Set(string sourceColumnAlias, QueryParameter parameter) {
			ColumnValues.Add(sourceColumnAlias, new QueryColumnExpression(parameter));
			return this;
		}

		#endregion
	}

	#endregion
}
