using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Norlelia.Common;
using CollectionUtilities = Norlelia.Common.CollectionUtilities;

namespace Norlelia.Core.DB
{
	#region Class: Query

	/// <summary>
	/// Представляет абстрактный базовый класс для генерации динамических запросов. Динамический запрос ---
	/// выражение, выполнение или использование которого связано с построением всевозможных операторов языка SQL во время выполнения.
	/// Успешное выполнение запроса (SELECT, INSERT, UPDATE, DELETE) происходит в результате выполнения ряда следующих действий:
	/// выделение памяти, синтаксический и семантический анализ запроса, разработка или выбор плана, выполнение запроса.
	/// </summary>
	/// <remarks>
	/// Для использования запросов необходимо присвоить любому объекту класса <see cref="Query"/> необходимого потомка
	/// через свойство <see cref="UserConnection"/> текущего подключения (<see cref="UserConnection"/>) пользователя. После этого запрос будет сгенерирован.
	/// </remarks>
	/// <seealso cref="UserConnection"/>
	/// <seealso cref="Select"/>
	/// <seealso cref="Insert"/>
	/// <seealso cref="Update"/>
	/// <seealso cref="Delete"/>
	public abstract class Query : IParametrizedQuery, ISqlGenerating, ICacheableQuery, ICloneable
	{
		#region Fields: Private

		/// <summary>
		/// The top of this stack is the condition block that And and Or append to. Where and Having
		/// reset it to their root block, a nested block is pushed on top of its parent, and
		/// CloseBlock pops one level.
		/// </summary>
		private Stack<QueryCondition> _conditionStack;
		/// <summary>
		/// -1 means no row limit. The same value is copied to clones.
		/// </summary>
		private int _rowCount = -1;
		private DBEngine _dbEngine;
		private UserConnection _userConnection;
		private QueryParameterCollection _parameters;
		private JoinCollection _joins;
		private QueryCondition _condition;
		private QueryCondition _havingCondition;
		private OrderByItemCollection _orderByItems;
		private QueryColumnExpressionCollection _groupByItems;
		private SelectQueryCollection _unionQueries;

		#endregion

		#region Properties: Private

		/// <summary>
		/// The stack is created on first use. Code that only needs to test for emptiness reads
		/// _conditionStack directly, so that a check does not allocate a stack.
		/// </summary>
		private Stack<QueryCondition> ConditionStack {
			get {
				return _conditionStack ?? (_conditionStack = new Stack<QueryCondition>());
			}
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Инстанс рабочей базы данных.
		/// </summary>
		protected DBEngine DBEngine {
			// The engine is read from UserConnection once and then reused. The first access
			// therefore needs UserConnection to be set, or the UserConnection getter throws.
			get {
				return _dbEngine ?? (_dbEngine = UserConnection.DBEngine);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Текущее подключение к базе данных.
		/// </summary>
		public UserConnection UserConnection {
			get {
				// Reading the connection before it is assigned throws here, rather than returning
				// null. DBEngine, Execute and the copy constructor all depend on this check.
				ValidateUtilities.CheckDependencyNull(_userConnection, "UserConnection");
				return _userConnection;
			}
			set { _userConnection = value; }
		}

		/// <summary>
		/// Количество выбираемых строк запроса. Значение -1 отображает все строки (нет фильтра).
		/// </summary>
		public int RowCount {
			get {
				return _rowCount;
			}
			set {
				_rowCount = value;
			}
		}

		/// <summary>
		/// Коллекция параметров запроса.
		/// </summary>
		public QueryParameterCollection Parameters {
			get {
				// The collection is created on first access and linked back to this query through
				// ParentParametrizedQuery. Parameters built later then belong to this query.
				return _parameters ?? (_parameters = new QueryParameterCollection {
					ParentParametrizedQuery = this
				});
			}
		}

		/// <summary>
		/// Признак, что запрос параметризован.
		/// </summary>
		public bool HasParameters {
			// Reads the field instead of the property, so asking whether parameters exist never
			// creates an empty collection.
			get { return _parameters != null && _parameters.Count > 0; }
		}

		/// <summary>
		/// Признак преобразования параметризованного запроса в параметризованный запрос с подстановкой значений
		/// параметров в запрос.
		/// </summary>
		public bool BuildParametersAsValue { get; set; }

		/// <summary>
		/// Коллекция операций соединения таблиц.
		/// </summary>
		public JoinCollection Joins {
			get {
				return _joins ?? (_joins = new JoinCollection());
			}
		}

		/// <summary>
		/// Признак, что коллекция операций соединения таблиц не пустая.
		/// </summary>
		public bool HasJoins {
			// Reads the field directly, so the check does not allocate a JoinCollection.
			get { return _joins != null && _joins.Count > 0; }
		}

		/// <summary>
		/// Блок условий запроса.
		/// </summary>
		public QueryCondition Condition {
			get {
				// The WHERE root block is created lazily and owned by this query.
				// AddWhereCondition makes it the current root each time a Where overload is
				// called.
				return _condition ?? (_condition = new QueryCondition(this));
			}
		}

		/// <summary>
		/// Признак, что условие запроса не пустое.
		/// </summary>
		public bool HasCondition {
			// Counts only the root WHERE block. AddCondition uses this value to choose between
			// Where and And/Or.
			get { return _condition != null && _condition.Count > 0; }
		}

		/// <summary>
		/// Блок условий для операции <see cref="GroupBy"/>.
		/// </summary>
		public QueryCondition HavingCondition {
			get {
				// The HAVING root is a separate block from the WHERE root. Having overloads switch
				// the condition stack to it.
				return _havingCondition ?? (_havingCondition = new QueryCondition(this));
			}
		}

		/// <summary>
		/// Признак, что условие для операции <see cref="HavingCondition"/> не пустое.
		/// </summary>
		public bool HasHavingCondition {
			get { return _havingCondition != null && _havingCondition.Count > 0; }
		}

		/// <summary>
		/// Коллекция полей для сортировки запроса Select.
		/// </summary>
		public OrderByItemCollection OrderByItems {
			get {
				return _orderByItems ?? (_orderByItems = new OrderByItemCollection());
			}
		}

		/// <summary>
		/// Признак, что коллекция <see cref="OrderByItems"/> не пустая.
		/// </summary>
		public bool HasOrderByItems {
			get { return _orderByItems != null && _orderByItems.Count > 0; }
		}

		/// <summary>
		/// Коллекция полей для группировки запроса Select <see cref="Select"/>
		/// </summary>
		public QueryColumnExpressionCollection GroupByItems {
			get {
				return _groupByItems ?? (_groupByItems = new QueryColumnExpressionCollection());
			}
		}

		/// <summary>
		/// Признак, что коллекция <see cref="GroupByItems"/> не пустая.
		/// </summary>
		public bool HasGroupByItems {
			get { return _groupByItems != null && _groupByItems.Count > 0; }
		}

		/// <summary>
		/// Коллекция запросов для операции UNION.
		/// </summary>
		public SelectQueryCollection UnionQueries {
			get {
				return _unionQueries ?? (_unionQueries = new SelectQueryCollection());
			}
		}

		/// <summary>
		/// Признак, что коллекция <see cref="UnionQueries"/> не пустая.
		/// </summary>
		public bool HasUnionQueries {
			get { return _unionQueries != null && _unionQueries.Count > 0; }
		}

		/// <summary>
		/// Признак, что запрос использует операцию UNION ALL, без удаления дубликатов.
		/// </summary>
		public bool IsUnionTypeAll { get; set; }

		/// <summary>
		/// Включение кэширования сгенерированного SQL-текста запроса.
		/// </summary>
		public bool IsCacheEnabled { get; set; }

		/// <summary>
		/// Закэшированный SQL-текст запроса.
		/// </summary>
		public string CachedSqlText { get; set; }

		#endregion

		#region Constructors: Protected

		protected Query() {
		}

		/// <summary>
		/// Copies the source state into a new query. Condition, parameter, join, ordering, grouping
		/// and union collections are rebuilt through their copy constructors. Flags and the cached
		/// SQL text are assigned as values.
		/// </summary>
		protected Query(Query source) {
			// The source must have a connection set, or this getter throws before anything is
			// copied.
			UserConnection = source.UserConnection;
			RowCount = source.RowCount;
			BuildParametersAsValue = source.BuildParametersAsValue;
			var parameters = source._parameters;
			if(parameters != null) {
				// The copied collection is given a new parent. Without this step it would still
				// point at the source query.
				_parameters = new QueryParameterCollection(parameters);
				// ReSharper disable once DoNotCallOverridableMethodsInConstructor
				_parameters.ParentParametrizedQuery = this;
			}
			var joins = source._joins;
			if (joins != null) {
				_joins = new JoinCollection(joins);
			}
			var condition = source._condition;
			if (condition != null) {
				_condition = new QueryCondition(condition);
			}
			var havingCondition = source._havingCondition;
			if (havingCondition != null) {
				_havingCondition = new QueryCondition(havingCondition);
			}
			var conditionStack = source._conditionStack;
			if (conditionStack != null) {
				// Walks the source stack from its root up (a stack built from a stack holds it
				// reversed) and pushes the copy's own block for each, so that the copy has the same
				// blocks open to append And/Or conditions to. Each open block is a child of the one
				// below it, so it is found in the copy at the same index.
				// Not "condition": the method declares that name as well (CS0136).
				QueryCondition sourceParent = null;
				foreach (QueryCondition stackCondition in new Stack<QueryCondition>(conditionStack)) {
					ConditionStack.Push(sourceParent == null
						? GetCopiedRootCondition(source, stackCondition)
						: ConditionStack.Peek()[sourceParent.IndexOf(stackCondition)]);
					sourceParent = stackCondition;
				}
			}
			var orderByItems = source._orderByItems;
			if (orderByItems != null) {
				_orderByItems = new OrderByItemCollection(orderByItems);
			}
			var groupByItems = source._groupByItems;
			if (groupByItems != null) {
				_groupByItems = new QueryColumnExpressionCollection(groupByItems);
			}
			var unionQueries = source._unionQueries;
			if (unionQueries != null) {
				_unionQueries = new SelectQueryCollection(unionQueries);
			}
			IsUnionTypeAll = source.IsUnionTypeAll;
			IsCacheEnabled = source.IsCacheEnabled;
			// The cached text is copied as well. A clone that is then changed keeps returning the
			// old SQL until ResetCachedSqlText is called.
			CachedSqlText = source.CachedSqlText;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Appends a new condition to the block on top of the stack. Peek on an empty stack throws
		/// InvalidOperationException, so a root must be set first, either by Where or Having or by
		/// a pushed block.
		/// </summary>
		private QueryCondition AddConditionToCurrent(QueryColumnExpression leftExpression) {
			var condition = new QueryCondition(this) {
				LeftExpression = leftExpression
			};
			ConditionStack.Peek().Add(condition);
			return condition;
		}

		/// <summary>
		/// The condition is appended as given. Its LogicalOperation is set by the caller.
		/// </summary>
		private void AddConditionToCurrent(QueryCondition condition) {
			ConditionStack.Peek().Add(condition);
		}

		/// <summary>
		/// The operation is set after the condition has been added, so the block holds the same
		/// instance that is returned to the caller.
		/// </summary>
		private QueryCondition AddAndConditionToCurrent(QueryColumnExpression leftExpression) {
			QueryCondition condition = AddConditionToCurrent(leftExpression);
			condition.LogicalOperation = LogicalOperation.And;
			return condition;
		}

		/// <summary>
		/// The operation is set before the condition is added, and the passed object itself is
		/// modified.
		/// </summary>
		private void AddAndConditionToCurrent(QueryCondition condition) {
			condition.LogicalOperation = LogicalOperation.And;
			AddConditionToCurrent(condition);
		}

		private QueryCondition AddOrConditionToCurrent(QueryColumnExpression leftExpression) {
			QueryCondition condition = AddConditionToCurrent(leftExpression);
			condition.LogicalOperation = LogicalOperation.Or;
			return condition;
		}

		private void AddOrConditionToCurrent(QueryCondition condition) {
			condition.LogicalOperation = LogicalOperation.Or;
			AddConditionToCurrent(condition);
		}

		/// <summary>
		/// Every Where call clears any open nested blocks and restarts at the WHERE root. A Where
		/// in the middle of a chain therefore cancels a block that has not been closed.
		/// </summary>
		private QueryCondition AddWhereCondition(QueryColumnExpression leftExpression) {
			SetCurrentRootCondition(Condition);
			return AddConditionToCurrent(leftExpression);
		}

		private void AddWhereCondition(QueryCondition condition) {
			SetCurrentRootCondition(Condition);
			AddConditionToCurrent(condition);
		}

		/// <summary>
		/// Switches the current root to HAVING. After this, And and Or append to HAVING until Where
		/// is called again.
		/// </summary>
		private QueryCondition AddHavingCondition(QueryColumnExpression leftExpression) {
			SetCurrentRootCondition(HavingCondition);
			return AddConditionToCurrent(leftExpression);
		}

		/// <summary>
		/// Returns this copy's counterpart of a root of the source's condition stack: the WHERE or
		/// HAVING root, or the ON condition of the join at the same index.
		/// </summary>
		private QueryCondition GetCopiedRootCondition(Query source, QueryCondition sourceRoot) {
			if (sourceRoot == source._havingCondition) {
				return _havingCondition;
			}
			for (int i = 0; source.HasJoins && i < source._joins.Count; i++) {
				if (source._joins[i].Condition == sourceRoot) {
					return _joins[i].Condition;
				}
			}
			return _condition;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Clears the stack before pushing, so exactly one level, the given root, remains.
		/// </summary>
		internal void SetCurrentRootCondition(QueryCondition condition) {
			ConditionStack.Clear();
			ConditionStack.Push(condition);
		}

		/// <summary>
		/// An explicit check, so callers get a localized InvalidObjectStateException instead of the
		/// stack's own exception when no block is open.
		/// </summary>
		internal void CheckCurrentCondition() {
			if (_conditionStack == null || _conditionStack.Count == 0) {
				throw new InvalidObjectStateException(new LocalizableString(
					"Norlelia.Core",
					"Query.Exception.UnspecifiedCurrentConditionBlock"));
			}
		}

		internal QueryCondition AddConditionToCurrentWithCheck(QueryColumnExpression leftExpression) {
			CheckCurrentCondition();
			return AddConditionToCurrent(leftExpression);
		}

		/// <summary>
		/// The block is first added to its parent and then pushed, so the conditions that follow go
		/// inside it until CloseBlock. Its ConditionType is forced to Block whatever was set
		/// before.
		/// </summary>
		internal void AddBlockConditionToCurrentWithCheck(QueryCondition condition) {
			CheckCurrentCondition();
			condition.ConditionType = QueryConditionType.Block;
			ConditionStack.Peek().Add(condition);
			ConditionStack.Push(condition);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Выполняет текущий запрос и возвращает количество модифицированных записей в базе данных.
		/// </summary>
		/// <returns>Количество обработанных записей в базе данных.</returns>
		/// <seealso cref="GetSqlText"/>
		public virtual int Execute() {
			// The SQL text is built before the connection is opened, so a generation error does
			// not open a connection.
			string sqlText = GetSqlText();
			// The executor comes from the user connection and is disposed when the using block
			// ends, even if Execute throws.
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				// The parameter overload is used only when parameters exist, which avoids creating
				// an empty collection through the Parameters getter.
				return HasParameters ? dbExecutor.Execute(sqlText, Parameters) : dbExecutor.Execute(sqlText);
			}
		}

		/// <summary>
		/// Выполняет текущий запрос и возвращает количество модифицированных записей в базе данных.
		/// В отличие от <see cref="Execute"/> использует указанное соединение с базой данных.
		/// </summary>
		/// <returns>Количество обработанных записей в базе данных.</returns>
		/// <seealso cref="GetSqlText"/>
		public virtual int Execute(DBExecutor dbExecutor) {
			// Uses the caller's executor and does not dispose it. The connection's lifetime stays
			// with the caller.
			string sqlText = GetSqlText();
			if (!HasParameters) {
				return dbExecutor.Execute(sqlText);
			}
			return dbExecutor.Execute(sqlText, Parameters);
		}

		/// <summary>
		/// Возвращает коллекцию параметров запроса, установленных для объекта запроса.
		/// </summary>
		public virtual QueryParameterCollection GetUsingParameters() {
			// Builds a new collection each call, filled from the WHERE block, the ordering items,
			// the HAVING block and the union queries, in that order. Joins and grouping items are
			// not scanned here.
			var result = new QueryParameterCollection {
				ParentParametrizedQuery = this
			};
			if (HasCondition) {
				QueryParameterUtilities.AddUsingParameters(Condition, result);
			}
			if (HasOrderByItems) {
				QueryParameterUtilities.AddUsingParameters(OrderByItems, result);
			}
			if (HasHavingCondition) {
				QueryParameterUtilities.AddUsingParameters(HavingCondition, result);
			}
			if (HasUnionQueries) {
				QueryParameterUtilities.AddUsingParameters(UnionQueries, result);
			}
			return result;
		}

		/// <summary>
		/// Обнуляет значения фактических параметров запроса.
		/// </summary>
		public void ResetParameters() {
			if (!HasParameters) {
				return;
			}
			Parameters.ResetParameters();
		}

		/// <summary>
		/// Инициализирует параметры запроса.
		/// </summary>
		public QueryParameterCollection InitializeParameters() {
			// Existing values are reset first, so values from an earlier run are not carried into
			// this one.
			ResetParameters();
			QueryParameterCollection usingParameters = GetUsingParameters();
			if ((usingParameters == null) || (usingParameters.Count == 0)) {
				// Unique names are generated even when nothing was collected, so names already in
				// Parameters are still made distinct.
				Parameters.GenerateUniqueNames();
				return usingParameters;
			}
			// The collected parameters are appended to Parameters before names are made unique.
			// Duplicate names coming from nested parts are renamed by the call that follows.
			CollectionUtilities.AddRange<QueryParameter>(Parameters, usingParameters);
			Parameters.GenerateUniqueNames();
			// Returns the collected set, not the whole Parameters collection. With nothing
			// collected, that is the empty or null result of GetUsingParameters.
			return usingParameters;
		}

		/// <summary>
		/// The interface version drops the return value and runs the same reset, collect and rename
		/// sequence.
		/// </summary>
		void IParametrizedQuery.InitializeParameters() {
			InitializeParameters();
		}

		/// <summary>
		/// Добавляет в текущий запрос операцию соединения таблиц.
		/// </summary>
		/// <param name="joinType">Тип операции соединения.</param>
		/// <param name="schemaName">Имя схемы.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join Join(JoinType joinType, string schemaName) {
			return Join(joinType, new QuerySourceExpression(schemaName));
		}

		/// <summary>
		/// Добавляет в текущий запрос операцию соединения таблиц.
		/// </summary>
		/// <param name="joinType">Тип операции соединения.</param>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join Join(JoinType joinType, Select subSelect) {
			return Join(joinType, new QuerySourceExpression(subSelect));
		}

		/// <summary>
		/// Добавляет в текущий запрос операцию соединения таблиц.
		/// </summary>
		/// <param name="joinType">Тип операции соединения.</param>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join Join(JoinType joinType, Query subSelectQuery) {
			return Join(joinType, new QuerySourceExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет в текущий запрос операцию соединения таблиц.
		/// </summary>
		/// <param name="joinType">Тип операции соединения.</param>
		/// <param name="sourceExpression">Выражение источника данных.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join Join(JoinType joinType, QuerySourceExpression sourceExpression) {
			// Each call adds a new join, even when the same source is used again. The returned
			// Join is owned by this query through the constructor argument.
			var join = new Join(this) {
				JoinType = joinType,
				SourceExpression = sourceExpression
			};
			Joins.Add(join);
			return join;
		}

		/// <summary>
		/// Добавляет в запрос операцию внутреннего соединения таблиц.
		/// </summary>
		/// <param name="schemaName">Имя схемы.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join InnerJoin(string schemaName) {
			return Join(JoinType.Inner, new QuerySourceExpression(schemaName));
		}

		/// <summary>
		/// Добавляет в запрос операцию внутреннего соединения таблиц.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join InnerJoin(Select subSelect) {
			return Join(JoinType.Inner, new QuerySourceExpression(subSelect));
		}

		/// <summary>
		/// Добавляет в запрос операцию внутреннего соединения таблиц.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join InnerJoin(Query subSelectQuery) {
			return Join(JoinType.Inner, new QuerySourceExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет в запрос операцию внутреннего соединения таблиц.
		/// </summary>
		/// <param name="sourceExpression">Выражение источника данных.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join InnerJoin(QuerySourceExpression sourceExpression) {
			return Join(JoinType.Inner, sourceExpression);
		}

		/// <summary>
		/// Добавляет в запрос операцию левого внешнего соединения таблиц.
		/// </summary>
		/// <param name="schemaName">Имя схемы.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join LeftOuterJoin(string schemaName) {
			return Join(JoinType.LeftOuter, new QuerySourceExpression(schemaName));
		}

		/// <summary>
		/// Добавляет в запрос операцию левого внешнего соединения таблиц.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join LeftOuterJoin(Select subSelect) {
			return Join(JoinType.LeftOuter, new QuerySourceExpression(subSelect));
		}

		/// <summary>
		/// Добавляет в запрос операцию левого внешнего соединения таблиц.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join LeftOuterJoin(Query subSelectQuery) {
			return Join(JoinType.LeftOuter, new QuerySourceExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет в запрос операцию левого внешнего соединения таблиц.
		/// </summary>
		/// <param name="sourceExpression">Выражение источника данных.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join LeftOuterJoin(QuerySourceExpression sourceExpression) {
			return Join(JoinType.LeftOuter, sourceExpression);
		}

		/// <summary>
		/// Добавляет в запрос операцию правого внешнего соединения таблиц.
		/// </summary>
		/// <param name="schemaName">Имя схемы.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join RightOuterJoin(string schemaName) {
			return Join(JoinType.RightOuter, new QuerySourceExpression(schemaName));
		}

		/// <summary>
		/// Добавляет в запрос операцию правого внешнего соединения таблиц.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join RightOuterJoin(Select subSelect) {
			return Join(JoinType.RightOuter, new QuerySourceExpression(subSelect));
		}

		/// <summary>
		/// Добавляет в запрос операцию правого внешнего соединения таблиц.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join RightOuterJoin(Query subSelectQuery) {
			return Join(JoinType.RightOuter, new QuerySourceExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет в запрос операцию правого внешнего соединения таблиц.
		/// </summary>
		/// <param name="sourceExpression">Выражение источника данных.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join RightOuterJoin(QuerySourceExpression sourceExpression) {
			return Join(JoinType.RightOuter, sourceExpression);
		}

		/// <summary>
		/// Добавляет в запрос операцию полного внешнего соединения таблиц.
		/// </summary>
		/// <param name="schemaName">Имя схемы.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join FullOuterJoin(string schemaName) {
			return Join(JoinType.FullOuter, new QuerySourceExpression(schemaName));
		}

		/// <summary>
		/// Добавляет в запрос операцию полного внешнего соединения таблиц.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join FullOuterJoin(Select subSelect) {
			return Join(JoinType.FullOuter, new QuerySourceExpression(subSelect));
		}

		/// <summary>
		/// Добавляет в запрос операцию полного внешнего соединения таблиц.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join FullOuterJoin(Query subSelectQuery) {
			return Join(JoinType.FullOuter, new QuerySourceExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет в запрос операцию полного внешнего соединения таблиц.
		/// </summary>
		/// <param name="sourceExpression">Выражение источника данных.</param>
		/// <returns><see cref="Join"/>. Анализ данных с соединением.</returns>
		public Join FullOuterJoin(QuerySourceExpression sourceExpression) {
			return Join(JoinType.FullOuter, sourceExpression);
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where() {
			// A blank condition with no left expression, typed Blank, serves as the start of a
			// WHERE chain that the caller fills in.
			QueryCondition condition = AddWhereCondition((QueryColumnExpression)null);
			condition.ConditionType = QueryConditionType.Blank;
			return condition;
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(string sourceColumnAlias) {
			return AddWhereCondition(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(string sourceAlias, string sourceColumnAlias) {
			return AddWhereCondition(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(Select subSelect) {
			return AddWhereCondition(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(Query subSelectQuery) {
			return AddWhereCondition(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="parameter">Параметр запроса.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(QueryParameter parameter) {
			return AddWhereCondition(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(QueryColumnExpression columnExpression) {
			return AddWhereCondition(columnExpression);
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Where(IQueryColumnExpressionConvertible expression) {
			return AddWhereCondition(expression.GetQueryColumnExpression());
		}

		/// <summary>
		/// Добавляет блок условия запроса.
		/// </summary>
		/// <param name="condition">Условие запроса.</param>
		/// <returns>Условие запроса.</returns>
		public Query Where(QueryCondition condition) {
			// Unlike the other overloads, this one returns the query, not the condition, so that
			// chaining continues on the query.
			AddWhereCondition(condition);
			return this;
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And() {
			// Appends to the block that is current now. This may be the HAVING root or a nested
			// block, not always WHERE. Calling And before any Where, Having or pushed block throws
			// from Stack.Peek.
			QueryCondition condition = AddAndConditionToCurrent((QueryColumnExpression)null);
			condition.ConditionType = QueryConditionType.Blank;
			return condition;
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And(string sourceColumnAlias) {
			return AddAndConditionToCurrent(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And(string sourceAlias, string sourceColumnAlias) {
			return AddAndConditionToCurrent(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And(Select subSelect) {
			return AddAndConditionToCurrent(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Условие запрос.</returns>
		public QueryCondition And(Query subSelectQuery) {
			return AddAndConditionToCurrent(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="parameter">Параметр запроса.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And(QueryParameter parameter) {
			return AddAndConditionToCurrent(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And(QueryColumnExpression columnExpression) {
			return AddAndConditionToCurrent(columnExpression);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition And(IQueryColumnExpressionConvertible expression) {
			return AddAndConditionToCurrent(expression.GetQueryColumnExpression());
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.And">И</see>.
		/// </summary>
		/// <param name="condition">Условие запроса.</param>
		/// <returns>Условие запроса.</returns>
		public Query And(QueryCondition condition) {
			// Sets And on the passed condition object itself before adding it.
			AddAndConditionToCurrent(condition);
			return this;
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or() {
			// Like And(), but the blank condition is joined with Or to the current block.
			QueryCondition condition = AddOrConditionToCurrent((QueryColumnExpression)null);
			condition.ConditionType = QueryConditionType.Blank;
			return condition;
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(string sourceColumnAlias) {
			return AddOrConditionToCurrent(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(string sourceAlias, string sourceColumnAlias) {
			return AddOrConditionToCurrent(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(Select subSelect) {
			return AddOrConditionToCurrent(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(Query subSelectQuery) {
			return AddOrConditionToCurrent(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="parameter">Параметр запроса.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(QueryParameter parameter) {
			return AddOrConditionToCurrent(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(QueryColumnExpression columnExpression) {
			return AddOrConditionToCurrent(columnExpression);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Or(IQueryColumnExpressionConvertible expression) {
			return AddOrConditionToCurrent(expression.GetQueryColumnExpression());
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation.Or">Или</see>.
		/// </summary>
		/// <param name="condition">Условие запроса.</param>
		/// <returns>Условие запроса.</returns>
		public Query Or(QueryCondition condition) {
			// Sets Or on the passed condition object itself before adding it.
			AddOrConditionToCurrent(condition);
			return this;
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(LogicalOperation logicalOperation) {
			// None cannot join conditions, so it is rejected before anything is added to the
			// query.
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			// The first condition goes to Where, and later ones go to And or Or. HasCondition
			// looks only at the WHERE root, so while a HAVING chain is current, And and Or add to
			// HAVING.
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And) ? And() : Or();
			}
			return Where();
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(string sourceColumnAlias, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(sourceColumnAlias)
					: Or(sourceColumnAlias);
			}
			return Where(sourceColumnAlias);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(string sourceAlias, string sourceColumnAlias, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(sourceAlias, sourceColumnAlias)
					: Or(sourceAlias, sourceColumnAlias);
			}
			return Where(sourceAlias, sourceColumnAlias);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(Select subSelect, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(subSelect)
					: Or(subSelect);
			}
			return Where(subSelect);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(Query subSelectQuery, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(subSelectQuery)
					: Or(subSelectQuery);
			}
			return Where(subSelectQuery);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="parameter">Параметр запроса.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(QueryParameter parameter, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(parameter)
					: Or(parameter);
			}
			return Where(parameter);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(QueryColumnExpression columnExpression, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(columnExpression)
					: Or(columnExpression);
			}
			return Where(columnExpression);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition AddCondition(IQueryColumnExpressionConvertible expression, LogicalOperation logicalOperation) {
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(expression)
					: Or(expression);
			}
			return Where(expression);
		}

		/// <summary>
		/// Добавляет блок условия запроса с оператором <see cref="LogicalOperation"></see>.
		/// </summary>
		/// <param name="condition">Условие запроса.</param>
		/// <param name="logicalOperation">Логический оператор.</param>
		/// <returns>Условие запроса.</returns>
		public Query AddCondition(QueryCondition condition, LogicalOperation logicalOperation) {
			// As in the other overloads, None is rejected. Here the query is returned, not a
			// condition.
			if (logicalOperation == LogicalOperation.None) {
				throw new UnsupportedTypeException(new LocalizableString(
					"Norlelia.Common",
					"Common.Exception.UnsupportedEnumValue"),
					logicalOperation.ToString(), "logicalOperation");
			}
			if (HasCondition) {
				return (logicalOperation == LogicalOperation.And)
					? And(condition)
					: Or(condition);
			}
			return Where(condition);
		}

		/// <summary>
		/// Завершает блок условия запроса.
		/// </summary>
		/// <returns>Условие запроса.</returns>
		public Query CloseBlock() {
			// Fails only when nothing is open. Popping the root is allowed, and after that And and
			// Or throw until Where or Having sets a root again.
			if (ConditionStack.Count == 0) {
				throw new InvalidObjectStateException(new LocalizableString(
					"Norlelia.Core",
					"Query.Exception.ImpossibleCloseBlock"));
			}
			ConditionStack.Pop();
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, string sourceColumnAlias) {
			var expression = new QueryColumnExpression(sourceColumnAlias);
			// Items keep the order in which they were added, and that order is the sort
			// precedence. The same expression may be added more than once.
			OrderByItems.Add(new OrderByItem(expression, direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, string sourceAlias, string sourceColumnAlias) {
			var expression = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
			OrderByItems.Add(new OrderByItem(expression, direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="queryFunction">Функция запроса.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, QueryFunction queryFunction) {
			var expression = new QueryColumnExpression(queryFunction);
			OrderByItems.Add(new OrderByItem(expression, direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, Select subSelect) {
			var expression = new QueryColumnExpression(subSelect);
			OrderByItems.Add(new OrderByItem(expression, direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, Query subSelectQuery) {
			var expression = new QueryColumnExpression(subSelectQuery);
			OrderByItems.Add(new OrderByItem(expression, direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, QueryColumnExpression columnExpression) {
			OrderByItems.Add(new OrderByItem(columnExpression, direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки.
		/// </summary>
		/// <param name="direction">Направление сортировки.</param>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query OrderBy(OrderDirectionStrict direction, IQueryColumnExpressionConvertible expression) {
			OrderByItems.Add(new OrderByItem(expression.GetQueryColumnExpression(), direction));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по возрастанию.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByAsc(string sourceColumnAlias) {
			OrderBy(OrderDirectionStrict.Asc, sourceColumnAlias);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по возрастанию.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByAsc(string sourceAlias, string sourceColumnAlias) {
			OrderBy(OrderDirectionStrict.Asc, sourceAlias, sourceColumnAlias);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по возрастанию.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByAsc(Select subSelect) {
			OrderBy(OrderDirectionStrict.Asc, subSelect);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по возрастанию.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByAsc(Query subSelectQuery) {
			OrderBy(OrderDirectionStrict.Asc, subSelectQuery);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по возрастанию.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByAsc(QueryColumnExpression columnExpression) {
			OrderBy(OrderDirectionStrict.Asc, columnExpression);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по возрастанию.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByAsc(IQueryColumnExpressionConvertible expression) {
			OrderBy(OrderDirectionStrict.Asc, expression.GetQueryColumnExpression());
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по убыванию.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByDesc(string sourceColumnAlias) {
			OrderBy(OrderDirectionStrict.Desc, sourceColumnAlias);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по убыванию.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByDesc(string sourceAlias, string sourceColumnAlias) {
			OrderBy(OrderDirectionStrict.Desc, sourceAlias, sourceColumnAlias);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по убыванию.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByDesc(Select subSelect) {
			OrderBy(OrderDirectionStrict.Desc, subSelect);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по убыванию.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByDesc(Query subSelectQuery) {
			OrderBy(OrderDirectionStrict.Desc, subSelectQuery);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по убыванию.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByDesc(QueryColumnExpression columnExpression) {
			OrderBy(OrderDirectionStrict.Desc, columnExpression);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для сортировки по убыванию.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query OrderByDesc(IQueryColumnExpressionConvertible expression) {
			OrderBy(OrderDirectionStrict.Desc, expression.GetQueryColumnExpression());
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для группировки.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query GroupBy(string sourceColumnAlias) {
			// Grouping items are not checked for duplicates.
			GroupByItems.Add(new QueryColumnExpression(sourceColumnAlias));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для группировки.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Запрос.</returns>
		public Query GroupBy(string sourceAlias, string sourceColumnAlias) {
			GroupByItems.Add(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для группировки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query GroupBy(QueryColumnExpression columnExpression) {
			GroupByItems.Add(columnExpression);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос поле для группировки.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Запрос.</returns>
		public Query GroupBy(IQueryColumnExpressionConvertible expression) {
			GroupByItems.Add(expression.GetQueryColumnExpression());
			return this;
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having() {
			// A blank HAVING start. Because it switches the current root, conditions added
			// afterwards with And or Or go to HAVING.
			QueryCondition condition = AddHavingCondition(null);
			condition.ConditionType = QueryConditionType.Blank;
			return condition;
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(string sourceColumnAlias) {
			return AddHavingCondition(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="sourceAlias">Псевдоним таблицы источника данных.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки источника данных.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(string sourceAlias, string sourceColumnAlias) {
			return AddHavingCondition(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="subSelect">Подчиненный запрос.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(Select subSelect) {
			return AddHavingCondition(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="subSelectQuery">Подчиненный запрос.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(Query subSelectQuery) {
			return AddHavingCondition(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="expression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(IQueryColumnExpressionConvertible expression) {
			return AddHavingCondition(expression.GetQueryColumnExpression());
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="parameter">Параметр запроса.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(QueryParameter parameter) {
			return AddHavingCondition(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Добавляет в запрос блок условия, применяемый к подстроке после группировки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Условие запроса.</returns>
		public QueryCondition Having(QueryColumnExpression columnExpression) {
			return AddHavingCondition(columnExpression);
		}

		/// <summary>
		/// Добавляет в запрос запрос к БД для операции объединения (UNION).
		/// </summary>
		/// <param name="unionSelect">Запрос.</param>
		/// <returns>Запрос.</returns>
		public Query Union(Select unionSelect) {
			// The union query object itself is stored, so later changes to it show up in this
			// query.
			UnionQueries.Add(unionSelect);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос запрос к БД для операции объединения (UNION).
		/// </summary>
		/// <param name="unionSelectQuery">Запрос.</param>
		/// <returns>Запрос.</returns>
		public Query Union(Query unionSelectQuery) {
			UnionQueries.Add(unionSelectQuery as Select);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос запрос к БД для операции объединения без удаления дубликатов (UNION ALL).
		/// </summary>
		/// <param name="unionSelect">Запрос.</param>
		/// <returns>Запрос.</returns>
		public Query UnionAll(Select unionSelect) {
			// Sets the flag on the passed query, not on this one. The caller's object stays marked
			// as UNION ALL if it is reused.
			unionSelect.IsUnionTypeAll = true;
			UnionQueries.Add(unionSelect);
			return this;
		}

		/// <summary>
		/// Добавляет в запрос запрос к БД для операции объединения без удаления дубликатов (UNION ALL).
		/// </summary>
		/// <param name="unionSelectQuery">Запрос.</param>
		/// <returns>Запрос.</returns>
		public Query UnionAll(Query unionSelectQuery) {
			// The flag is set on the argument before the cast, so it is set even when the argument
			// is not a Select.
			unionSelectQuery.IsUnionTypeAll = true;
			UnionQueries.Add(unionSelectQuery as Select);
			return this;
		}

		/// <summary>
		/// Сбрасывает ранее закэшированный SQL-текст запроса.
		/// </summary>
		public void ResetCachedSqlText() {
			// Clearing the cache is manual. Changes to the query's structure do not reset
			// CachedSqlText.
			CachedSqlText = null;
		}

		/// <summary>
		/// Устанавливает фактическое значение указанного параметра запроса.
		/// </summary>
		/// <param name="name">Название параметра запроса.</param>
		/// <param name="value">Фактическое значение параметра.</param>
		public void SetParameterValue(string name, object value) {
			// The parameter must already exist under this name. Only its value changes, and the
			// collection is left as it is.
			Parameters.GetByName(name).Value = value;
		}

		#endregion

		#region Methods: Public (abstract)

		/// <summary>
		/// Генерирует SQL-текст на основе объекта запроса.
		/// </summary>
		public abstract string GetSqlText();

		/// <summary>
		/// Генерирует SQL-текст на основе объекта запроса.
		/// </summary>
		/// <param name="sb"><see cref="StringBuilder"/>. Объект, содержащий строковый тип данных, который позволяет изменять строку.</param>
		public abstract void BuildSqlText(StringBuilder sb);

		/// <summary>
		/// Создает копию объекта
		/// </summary>
		/// <returns><see cref="Object"/>. Копия объекта запроса <see cref="Query"/>.</returns>
		public abstract object Clone();

		#endregion
	}

	#endregion
}
