namespace Norlelia.Core.DB
{
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: Insert

	/// <summary>
	/// Класс, предназначенный для выполнения SQL-запроса INSERT.
	/// </summary>
	public class Insert : BaseInsert, IDBCommand
	{
		#region Fields: Private

		/// <summary>
		/// The collection is created once and has no setter. Set calls always add to this same
		/// collection.
		/// </summary>
		private readonly ModifyQueryColumnValueCollection _columnValues = new ModifyQueryColumnValueCollection();

		#endregion

		#region Constructors: Internal

		internal Insert() {
		}
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="Insert"/>.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		public Insert(UserConnection userConnection) : base(userConnection) {
		}

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="Insert"/> на основании источника данных.
		/// </summary>
		/// <param name="source"><see cref="Insert"/> Запрос-источник данных.</param>
		public Insert(Insert source) : base(source) {
			// The column values are copied, so Set calls on a clone do not add values to the
			// original query.
			if (source.ColumnValues != null) {
				_columnValues = new ModifyQueryColumnValueCollection(source.ColumnValues);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Объект коллекции вставляемых значений.
		/// </summary>
		public ModifyQueryColumnValueCollection ColumnValues {
			get {
				return _columnValues;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает новый объект, который является копией экземпляра.
		/// </summary>
		/// <returns>Новый объект, который является копией экземпляра.</returns>
		public override object Clone() {
			// The copy constructor copies the source and the column values, so the clone can be
			// changed on its own.
			return new Insert(this);
		}

		/// <summary>
		/// Получает SQL-запрос, готовый к выполнению.
		/// </summary>
		/// <returns>SQL-запрос, готовый к выполнению.</returns>
		public override string GetSqlText() {
			// Parameters must be set up before the engine renders the text. Otherwise parameters
			// added by Set calls may be left out.
			InitializeParameters();
			return DBEngine.GetQuerySqlText(this);
		}

		/// <summary>
		/// Предоставляет объекту возможность построить в <see cref="StringBuilder" /> SQL-запрос, готовый к выполнению.
		/// </summary>
		/// <param name="sb">Объект класса <see cref="StringBuilder" />, который используется для построения SQL-запроса.
		/// </param>
		public override void BuildSqlText(StringBuilder sb) {
			// This uses the same order as GetSqlText, but the text is appended to the caller's
			// builder instead of being returned.
			InitializeParameters();
			DBEngine.BuildQuerySqlText(sb, this);
		}

		/// <summary>
		/// Возвращает коллекцию параметров, используемых запросом.
		/// </summary>
		/// <returns>Коллекция параметров, используемых запросом.</returns>
		public override QueryParameterCollection GetUsingParameters() {
			// Parameters from the base query come first. Those used inside column values,
			// including subqueries, are merged in after them.
			QueryParameterCollection parameters = base.GetUsingParameters();
			QueryParameterUtilities.AddUsingParameters(ColumnValues, parameters);
			return parameters;
		}

		/// <summary>
		/// Задает таблицу, в которую необходимо вставить данные.
		/// </summary>
		/// <param name="schemaName">Имя схемы, в которую необходимо вставить данные.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Into(string schemaName) {
			// Each call replaces the current target. With chained calls the last Into call wins.
			Source = new ModifyQuerySource(schemaName);
			return this;
		}

		/// <summary>
		/// Задает таблицу, в которую необходимо вставить данные.
		/// </summary>
		/// <param name="source"><see cref="ModifyQuerySource"/> Источник вставки данных.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Into(ModifyQuerySource source) {
			Source = source;
			return this;
		}

		/// <summary>
		/// Устанавливает значение.
		/// </summary>
		/// <param name="sourceColumnAlias">Алиас столбца источника.</param>
		/// <param name="subSelect"><see cref="Select"/> Подзапрос на выборку.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Set(string sourceColumnAlias, Select subSelect) {
			// The subquery is wrapped as a column expression, so the column's value is whatever
			// the subquery returns.
			ColumnValues.Add(sourceColumnAlias, new QueryColumnExpression(subSelect));
			return this;
		}

		/// <summary>
		/// Устанавливает значение.
		/// </summary>
		/// <param name="sourceColumnAlias">Алиас столбца источника.</param>
		/// <param name="subSelectQuery"><see cref="Query"/> Подзапрос на выборку.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Set(string sourceColumnAlias, Query subSelectQuery) {
			ColumnValues.Add(sourceColumnAlias, new QueryColumnExpression(subSelectQuery));
			return this;
		}

		/// <summary>
		/// Устанавливает значение.
		/// </summary>
		/// <param name="sourceColumnAlias">Алиас столбца источника.</param>
		/// <param name="columnExpression"><see cref="QueryColumnExpression"/> Выражение колонки.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Set(string sourceColumnAlias, QueryColumnExpression columnExpression) {
			// Every overload adds to ColumnValues. How a repeated alias is handled depends on that
			// collection's Add method.
			ColumnValues.Add(sourceColumnAlias, columnExpression);
			return this;
		}

		/// <summary>
		/// Устанавливает значение.
		/// </summary>
		/// <param name="sourceColumnAlias">Алиас столбца источника.</param>
		/// <param name="expression">Выражение.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Set(string sourceColumnAlias, IQueryColumnExpressionConvertible expression) {
			// The expression goes to the collection's own overload, which does the conversion to a
			// column expression.
			ColumnValues.Add(sourceColumnAlias, expression);
			return this;
		}

		/// <summary>
		/// Устанавливает значение.
		/// </summary>
		/// <param name="sourceColumnAlias">Алиас столбца источника.</param>
		/// <param name="parameter"><see cref="QueryParameter"/> Параметр запроса.</param>
		/// <returns>Запрос на вставку данных.</returns>
		public Insert Set(string sourceColumnAlias, QueryParameter parameter) {
			// The parameter is wrapped as an expression, and GetUsingParameters then finds it
			// through ColumnValues.
			ColumnValues.Add(sourceColumnAlias, new QueryColumnExpression(parameter));
			return this;
		}

		#endregion
	}
	#endregion
}
