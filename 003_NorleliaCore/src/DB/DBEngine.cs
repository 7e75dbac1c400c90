namespace Norlelia.Core.DB
{
	using System;
	using System.Data;
	using System.Globalization;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#region Class: DBEngine

	/// <summary>
	/// Движок базы данных: строит текст SQL (PostgreSQL) по объектам запросов и описывает типы
	/// данных и служебные запросы сервера. Значения передаются параметрами (@Имя).
	/// </summary>
	public class DBEngine
	{
		#region Constants: Private

		private const string Delimiter = "\"";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Set while a query whose BuildParametersAsValue is true is being built: parameters are
		/// then written as literals.
		/// </summary>
		[ThreadStatic]
		private static bool _buildParametersAsValue;

		private bool? _useOrderNullsPosition;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Подключение пользователя, для которого создан движок.
		/// </summary>
		protected UserConnection UserConnection { get; private set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Тип сервера базы данных.
		/// </summary>
		public virtual DBEngineType DBEngineType {
			get { return DBEngineType.PostgreSql; }
		}

		/// <summary>
		/// Открывающий разделитель имен объектов базы данных.
		/// </summary>
		public string StartDelimiter {
			get { return Delimiter; }
		}

		/// <summary>
		/// Закрывающий разделитель имен объектов базы данных.
		/// </summary>
		public string EndDelimiter {
			get { return Delimiter; }
		}

		/// <summary>
		/// Префикс имени параметра в тексте SQL.
		/// </summary>
		public string ParameterMarker {
			get { return "@"; }
		}

		/// <summary>
		/// Признак, что сервер хранит пустую строку как NULL.
		/// </summary>
		public bool IsEmptyStringEqualNull {
			get { return false; }
		}

		/// <summary>
		/// Признак, что сравнение строк на сервере чувствительно к регистру и для сравнения без учета
		/// регистра обе стороны надо обернуть в UPPER.
		/// </summary>
		public bool NeedWrapInUpperFunction {
			get { return true; }
		}

		/// <summary>
		/// Имя пакета, в котором лежат системные процедуры (PostgreSQL пакетов не имеет).
		/// </summary>
		public string SystemPackageName {
			get { return null; }
		}

		#endregion

		#region Methods: Private Static

		private static string FormatLiteral(object value) {
			if (value == null || value == DBNull.Value) {
				return "NULL";
			}
			if (value is bool) {
				return (bool)value ? "TRUE" : "FALSE";
			}
			if (value is string || value is Guid || value is char) {
				return "'" + value.ToString().Replace("'", "''") + "'";
			}
			if (value is DateTime) {
				return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
			}
			if (value is Enum) {
				return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			}
			if (value is IFormattable) {
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			}
			return "'" + value.ToString().Replace("'", "''") + "'";
		}

		private static string GetArithmeticOperator(ArithmeticOperation operation) {
			switch (operation) {
				case ArithmeticOperation.Addition:
					return " + ";
				case ArithmeticOperation.Subtraction:
					return " - ";
				case ArithmeticOperation.Multiplication:
					return " * ";
				case ArithmeticOperation.Division:
					return " / ";
				default:
					throw new UnsupportedTypeException(operation.ToString());
			}
		}

		private static string GetComparisonOperator(QueryConditionType conditionType) {
			switch (conditionType) {
				case QueryConditionType.Equal:
					return " = ";
				case QueryConditionType.NotEqual:
					return " <> ";
				case QueryConditionType.Greater:
					return " > ";
				case QueryConditionType.GreaterOrEqual:
					return " >= ";
				case QueryConditionType.Less:
					return " < ";
				case QueryConditionType.LessOrEqual:
					return " <= ";
				default:
					return null;
			}
		}

		private static string GetJoinSqlText(JoinType joinType) {
			switch (joinType) {
				case JoinType.Inner:
					return " INNER JOIN ";
				case JoinType.LeftOuter:
					return " LEFT OUTER JOIN ";
				case JoinType.RightOuter:
					return " RIGHT OUTER JOIN ";
				case JoinType.FullOuter:
					return " FULL OUTER JOIN ";
				default:
					return " CROSS JOIN ";
			}
		}

		private static string GetAggregationFunctionName(AggregationTypeStrict aggregationType) {
			switch (aggregationType) {
				case AggregationTypeStrict.Count:
					return "COUNT";
				case AggregationTypeStrict.Sum:
					return "SUM";
				case AggregationTypeStrict.Avg:
					return "AVG";
				case AggregationTypeStrict.Min:
					return "MIN";
				case AggregationTypeStrict.Max:
					return "MAX";
				default:
					throw new UnsupportedTypeException(aggregationType.ToString());
			}
		}

		private static string GetIntervalName(DatePartQueryFunctionInterval interval) {
			switch (interval) {
				case DatePartQueryFunctionInterval.Day:
				case DatePartQueryFunctionInterval.Weekday:
					return "day";
				case DatePartQueryFunctionInterval.Week:
					return "week";
				case DatePartQueryFunctionInterval.Month:
					return "month";
				case DatePartQueryFunctionInterval.Year:
					return "year";
				case DatePartQueryFunctionInterval.Hour:
					return "hour";
				default:
					return "minute";
			}
		}

		#endregion

		#region Methods: Private

		private void BuildParametersAsValueScope(bool buildParametersAsValue, Action buildAction) {
			bool previousValue = _buildParametersAsValue;
			_buildParametersAsValue = buildParametersAsValue;
			try {
				buildAction();
			} finally {
				_buildParametersAsValue = previousValue;
			}
		}

		private void AppendList(StringBuilder sb, QueryColumnExpressionCollection expressions, bool withAlias) {
			for (int i = 0; i < expressions.Count; i++) {
				if (i > 0) {
					sb.Append(", ");
				}
				BuildColumnExpressionSqlText(sb, expressions[i], withAlias);
			}
		}

		private void BuildSourceExpressionSqlText(StringBuilder sb, QuerySourceExpression source) {
			switch (source.ExpressionType) {
				case QuerySourceExpressionType.SchemaName:
					BuildObjectNameSqlText(sb, source.SchemaName);
					break;
				case QuerySourceExpressionType.SubSelect:
					sb.Append('(');
					BuildSelectSqlText(sb, source.SubSelect);
					sb.Append(')');
					break;
				default:
					sb.Append(source.SqlText);
					break;
			}
			string alias = source.Alias;
			if (string.IsNullOrEmpty(alias) && source.ExpressionType == QuerySourceExpressionType.SubSelect) {
				alias = "SubSelect";
			}
			if (!string.IsNullOrEmpty(alias)) {
				sb.Append(" AS ");
				BuildObjectNameSqlText(sb, alias);
			}
		}

		/// <summary>
		/// Joins the conditions of a block. A blank condition (Where(), And(), Or() with no operand)
		/// adds no text; its logical operation goes to the next condition that has none of its own,
		/// as with And().OpenBlock(...), where the opened block follows the blank condition.
		/// </summary>
		private void BuildConditionBlockSqlText(StringBuilder sb, QueryCondition block) {
			bool isFirst = true;
			LogicalOperation pendingOperation = LogicalOperation.None;
			foreach (QueryCondition condition in block) {
				var conditionSb = new StringBuilder();
				BuildConditionSqlText(conditionSb, condition);
				LogicalOperation logicalOperation = condition.LogicalOperation == LogicalOperation.None
					? pendingOperation
					: condition.LogicalOperation;
				if (conditionSb.Length == 0) {
					pendingOperation = logicalOperation;
					continue;
				}
				pendingOperation = LogicalOperation.None;
				if (!isFirst) {
					sb.Append(logicalOperation == LogicalOperation.Or ? " OR " : " AND ");
				}
				sb.Append(conditionSb);
				isFirst = false;
			}
		}

		private void BuildRightExpressionSqlText(StringBuilder sb, QueryCondition condition, int index) {
			BuildColumnExpressionSqlText(sb, condition.RightExpressions[index], false);
		}

		private void BuildConditionSqlText(StringBuilder sb, QueryCondition condition) {
			QueryConditionType conditionType = condition.ConditionType;
			if (conditionType == QueryConditionType.Block
					|| (conditionType == QueryConditionType.Blank && condition.Count > 0)) {
				var blockSb = new StringBuilder();
				BuildConditionBlockSqlText(blockSb, condition);
				if (blockSb.Length == 0) {
					return;
				}
				sb.Append(condition.IsNot ? "NOT (" : "(").Append(blockSb).Append(')');
				return;
			}
			if (conditionType == QueryConditionType.Blank) {
				return;
			}
			if (condition.IsNot) {
				sb.Append("NOT (");
			}
			if (conditionType == QueryConditionType.Exist) {
				sb.Append("EXISTS ");
				BuildRightExpressionSqlText(sb, condition, 0);
			} else {
				BuildColumnExpressionSqlText(sb, condition.LeftExpression, false);
				string comparisonOperator = GetComparisonOperator(conditionType);
				if (comparisonOperator != null) {
					sb.Append(comparisonOperator);
					BuildRightExpressionSqlText(sb, condition, 0);
				} else {
					BuildSpecialConditionSqlText(sb, condition);
				}
			}
			if (condition.IsNot) {
				sb.Append(')');
			}
		}

		private void BuildSpecialConditionSqlText(StringBuilder sb, QueryCondition condition) {
			switch (condition.ConditionType) {
				case QueryConditionType.IsNull:
					sb.Append(" IS NULL");
					break;
				case QueryConditionType.Between:
					sb.Append(" BETWEEN ");
					BuildRightExpressionSqlText(sb, condition, 0);
					sb.Append(" AND ");
					BuildRightExpressionSqlText(sb, condition, 1);
					break;
				case QueryConditionType.Like:
					sb.Append(" LIKE ");
					BuildRightExpressionSqlText(sb, condition, 0);
					break;
				case QueryConditionType.StartWith:
					sb.Append(" LIKE ");
					BuildRightExpressionSqlText(sb, condition, 0);
					sb.Append(" || '%'");
					break;
				case QueryConditionType.Contain:
					sb.Append(" LIKE '%' || ");
					BuildRightExpressionSqlText(sb, condition, 0);
					sb.Append(" || '%'");
					break;
				case QueryConditionType.EndWith:
					sb.Append(" LIKE '%' || ");
					BuildRightExpressionSqlText(sb, condition, 0);
					break;
				case QueryConditionType.In:
					BuildInConditionSqlText(sb, condition);
					break;
				default:
					throw new UnsupportedTypeException(condition.ConditionType.ToString());
			}
		}

		private void BuildInConditionSqlText(StringBuilder sb, QueryCondition condition) {
			if (!condition.HasRightExpressions) {
				// An empty list matches no row; "IN ()" is not valid SQL.
				sb.Append(" IN (NULL) AND 1 = 0");
				return;
			}
			QueryColumnExpressionCollection rightExpressions = condition.RightExpressions;
			if (rightExpressions.Count == 1 && rightExpressions[0].ExpressionType == QueryColumnExpressionType.SubSelect) {
				sb.Append(" IN ");
				BuildRightExpressionSqlText(sb, condition, 0);
				return;
			}
			sb.Append(" IN (");
			AppendList(sb, rightExpressions, false);
			sb.Append(')');
		}

		private void BuildCaseSqlText(StringBuilder sb, QueryCase queryCase) {
			sb.Append("CASE");
			foreach (QueryCaseItem item in queryCase) {
				sb.Append(" WHEN ");
				var conditionSb = new StringBuilder();
				BuildConditionSqlText(conditionSb, item.Condition);
				sb.Append(conditionSb.Length == 0 ? "TRUE" : conditionSb.ToString());
				sb.Append(" THEN ");
				BuildColumnExpressionSqlText(sb, item.ResultExpression, false);
			}
			if (queryCase.ElseExpression != null) {
				sb.Append(" ELSE ");
				BuildColumnExpressionSqlText(sb, queryCase.ElseExpression, false);
			}
			sb.Append(" END");
		}

		private void BuildOrderBySqlText(StringBuilder sb, OrderByItemCollection orderByItems) {
			sb.Append(" ORDER BY ");
			for (int i = 0; i < orderByItems.Count; i++) {
				OrderByItem item = orderByItems[i];
				if (i > 0) {
					sb.Append(", ");
				}
				BuildColumnExpressionSqlText(sb, item.Expression, false);
				if (item.Direction == OrderDirectionStrict.Descending) {
					sb.Append(" DESC");
				} else if (item.Direction == OrderDirectionStrict.Ascending) {
					sb.Append(" ASC");
				}
				bool useOrderNullsPosition = item.IsUseOrderNullsPositionChanged
					? item.UseOrderNullsPosition
					: _useOrderNullsPosition ?? false;
				if (useOrderNullsPosition) {
					// Nulls sort as the smallest value, as the other engines of the platform do.
					sb.Append(item.Direction == OrderDirectionStrict.Descending ? " NULLS LAST" : " NULLS FIRST");
				}
			}
		}

		private void BuildSelectBodySqlText(StringBuilder sb, Select select) {
			sb.Append("SELECT ");
			if (select.IsDistinct) {
				sb.Append("DISTINCT ");
			}
			if (select.HasColumns) {
				AppendList(sb, select.Columns, true);
			} else {
				sb.Append('*');
			}
			if (select.SourceExpression != null) {
				sb.Append(" FROM ");
				BuildSourceExpressionSqlText(sb, select.SourceExpression);
			}
			if (select.HasJoins) {
				foreach (Join join in select.Joins) {
					sb.Append(GetJoinSqlText(join.JoinType));
					BuildSourceExpressionSqlText(sb, join.SourceExpression);
					if (join.JoinType != JoinType.Cross) {
						var onSb = new StringBuilder();
						BuildConditionBlockSqlText(onSb, join.Condition);
						sb.Append(" ON ").Append(onSb.Length == 0 ? "TRUE" : onSb.ToString());
					}
				}
			}
			BuildWhereSqlText(sb, select);
			if (select.HasGroupByItems) {
				sb.Append(" GROUP BY ");
				AppendList(sb, select.GroupByItems, false);
			}
			if (select.HasHavingCondition) {
				var havingSb = new StringBuilder();
				BuildConditionBlockSqlText(havingSb, select.HavingCondition);
				if (havingSb.Length > 0) {
					sb.Append(" HAVING ").Append(havingSb);
				}
			}
		}

		private void BuildWhereSqlText(StringBuilder sb, Query query) {
			if (!query.HasCondition) {
				return;
			}
			var whereSb = new StringBuilder();
			BuildConditionBlockSqlText(whereSb, query.Condition);
			if (whereSb.Length > 0) {
				sb.Append(" WHERE ").Append(whereSb);
			}
		}

		private void BuildSelectSqlText(StringBuilder sb, Select select) {
			BuildSelectBodySqlText(sb, select);
			if (select.HasUnionQueries) {
				foreach (Select unionSelect in select.UnionQueries) {
					sb.Append(unionSelect.IsUnionTypeAll ? " UNION ALL (" : " UNION (");
					BuildSelectSqlText(sb, unionSelect);
					sb.Append(')');
				}
			}
			if (select.HasOrderByItems) {
				BuildOrderBySqlText(sb, select.OrderByItems);
			}
			if (select.RowCount >= 0) {
				sb.Append(" LIMIT ").Append(select.RowCount.ToString(CultureInfo.InvariantCulture));
			}
		}

		private void BuildModifySourceSqlText(StringBuilder sb, ModifyQuerySource source) {
			if (source == null || string.IsNullOrEmpty(source.SchemaName)) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"DBEngine.Exception.QuerySourceNotSpecified"));
			}
			BuildObjectNameSqlText(sb, source.SchemaName);
		}

		private void BuildHierarchicalSelectSqlText(StringBuilder sb, Select select, HierarchicalSelectOptions options) {
			string cteName = options.CommonTableExpressionName ?? "HierarchicalSelect";
			string levelColumn = options.LevelColumnAlias ?? "Level";
			bool needLevel = options.IncludeLevelColumn || options.MaxDepthParameter != null;
			var columnNames = new StringBuilder();
			for (int i = 0; i < select.Columns.Count; i++) {
				QueryColumnExpression column = select.Columns[i];
				if (i > 0) {
					columnNames.Append(", ");
				}
				BuildObjectNameSqlText(columnNames, column.Alias ?? column.SourceColumnAlias);
			}
			if (needLevel) {
				columnNames.Append(", ");
				BuildObjectNameSqlText(columnNames, levelColumn);
			}
			sb.Append("WITH RECURSIVE ");
			BuildObjectNameSqlText(sb, cteName);
			sb.Append(" (").Append(columnNames).Append(") AS (");
			// Anchor: the rows of the query that pass the starting condition.
			var anchor = new StringBuilder();
			BuildSelectBodySqlText(anchor, select);
			if (needLevel) {
				InsertBeforeFrom(anchor, ", 0");
			}
			if (options.HasStartingPrimaryColumnCondition) {
				// The starting condition names the column of the root source without its alias; the
				// alias is set only while the text is built, so the options stay as given.
				QueryCondition startingCondition = options.StartingPrimaryColumnCondition;
				QueryColumnExpression leftExpression = startingCondition.LeftExpression;
				bool setAlias = leftExpression != null && string.IsNullOrEmpty(leftExpression.SourceAlias);
				var conditionSb = new StringBuilder();
				try {
					if (setAlias) {
						leftExpression.SourceAlias = options.RootSourceAlias;
					}
					BuildConditionSqlText(conditionSb, startingCondition);
				} finally {
					if (setAlias) {
						leftExpression.SourceAlias = null;
					}
				}
				if (conditionSb.Length > 0) {
					anchor.Append(select.HasCondition ? " AND " : " WHERE ").Append(conditionSb);
				}
			}
			sb.Append(anchor);
			sb.Append(" UNION ALL ");
			// Recursive part: the rows linked to the rows already found.
			var recursive = new StringBuilder();
			BuildSelectBodySqlText(recursive, select);
			if (needLevel) {
				var levelSb = new StringBuilder(", ");
				BuildObjectNameSqlText(levelSb, cteName);
				levelSb.Append('.');
				BuildObjectNameSqlText(levelSb, levelColumn);
				levelSb.Append(" + 1");
				InsertBeforeFrom(recursive, levelSb.ToString());
			}
			var joinSb = new StringBuilder(" INNER JOIN ");
			BuildObjectNameSqlText(joinSb, cteName);
			joinSb.Append(" ON ");
			string rootColumn = options.SelectType == HierarchicalSelectType.Parents
				? options.PrimaryColumnName : options.ParentColumnName;
			string cteColumn = options.SelectType == HierarchicalSelectType.Parents
				? options.ParentColumnName : options.PrimaryColumnName;
			BuildObjectNameSqlText(joinSb, options.RootSourceAlias);
			joinSb.Append('.');
			BuildObjectNameSqlText(joinSb, rootColumn);
			joinSb.Append(" = ");
			BuildObjectNameSqlText(joinSb, cteName);
			joinSb.Append('.');
			BuildObjectNameSqlText(joinSb, cteColumn);
			InsertJoin(recursive, joinSb.ToString(), select);
			if (options.MaxDepthParameter != null) {
				recursive.Append(select.HasCondition ? " AND " : " WHERE ");
				BuildObjectNameSqlText(recursive, cteName);
				recursive.Append('.');
				BuildObjectNameSqlText(recursive, levelColumn);
				recursive.Append(" < ");
				BuildParameterNameSqlText(recursive, options.MaxDepthParameter);
			}
			sb.Append(recursive).Append(") SELECT ");
			if (options.IsDistinct) {
				sb.Append("DISTINCT ");
			}
			sb.Append('*');
			sb.Append(" FROM ");
			BuildObjectNameSqlText(sb, cteName);
		}

		private static void InsertBeforeFrom(StringBuilder selectSb, string text) {
			string sqlText = selectSb.ToString();
			int index = sqlText.IndexOf(" FROM ", StringComparison.Ordinal);
			selectSb.Insert(index < 0 ? selectSb.Length : index, text);
		}

		private void InsertJoin(StringBuilder selectSb, string joinText, Select select) {
			string sqlText = selectSb.ToString();
			int index = sqlText.Length;
			if (select.HasCondition) {
				index = sqlText.LastIndexOf(" WHERE ", StringComparison.Ordinal);
			}
			selectSb.Insert(index < 0 ? selectSb.Length : index, joinText);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Добавляет имя объекта базы данных в разделителях.
		/// </summary>
		protected void BuildObjectNameSqlText(StringBuilder sb, string name) {
			sb.Append(StartDelimiter).Append(name.Replace(EndDelimiter, EndDelimiter + EndDelimiter)).Append(EndDelimiter);
		}

		/// <summary>
		/// Строит текст выражения колонки.
		/// </summary>
		/// <param name="sb">Построитель текста.</param>
		/// <param name="expression">Выражение.</param>
		/// <param name="withAlias">Добавлять ли псевдоним (AS).</param>
		protected void BuildColumnExpressionSqlText(StringBuilder sb, QueryColumnExpression expression, bool withAlias) {
			if (expression == null) {
				sb.Append("NULL");
				return;
			}
			if (expression.IsNegative) {
				sb.Append("-");
			}
			if (expression.IsBlock || expression.IsNegative) {
				sb.Append('(');
			}
			switch (expression.ExpressionType) {
				case QueryColumnExpressionType.SourceColumnAlias:
					if (!string.IsNullOrEmpty(expression.SourceAlias)) {
						BuildObjectNameSqlText(sb, expression.SourceAlias);
						sb.Append('.');
					}
					BuildObjectNameSqlText(sb, expression.SourceColumnAlias);
					break;
				case QueryColumnExpressionType.Asterisk:
					if (!string.IsNullOrEmpty(expression.SourceAlias)) {
						BuildObjectNameSqlText(sb, expression.SourceAlias);
						sb.Append('.');
					}
					sb.Append('*');
					break;
				case QueryColumnExpressionType.Const:
					sb.Append(FormatLiteral(expression.ConstValue));
					break;
				case QueryColumnExpressionType.Parameter:
					BuildParameterNameSqlText(sb, expression.Parameter);
					break;
				case QueryColumnExpressionType.SubSelect:
					sb.Append('(');
					BuildSelectSqlText(sb, expression.SubSelect);
					sb.Append(')');
					break;
				case QueryColumnExpressionType.Case:
					BuildCaseSqlText(sb, expression.Case);
					break;
				case QueryColumnExpressionType.Function:
					expression.Function.BuildSqlText(sb, this);
					break;
				case QueryColumnExpressionType.ArithmeticOperation:
					sb.Append('(');
					BuildColumnExpressionSqlText(sb, expression.LeftArithmeticOperand, false);
					sb.Append(GetArithmeticOperator(expression.ArithmeticOperation));
					BuildColumnExpressionSqlText(sb, expression.RightArithmeticOperand, false);
					sb.Append(')');
					break;
				default:
					sb.Append(expression.SqlText);
					break;
			}
			if (expression.IsBlock || expression.IsNegative) {
				sb.Append(')');
			}
			if (withAlias && !string.IsNullOrEmpty(expression.Alias)) {
				sb.Append(" AS ");
				BuildObjectNameSqlText(sb, expression.Alias);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Инициализирует движок для подключения пользователя по настройкам базы данных.
		/// </summary>
		public virtual void Initialize(UserConnection userConnection, DBConfigurationSectionGroup dbSettings) {
			UserConnection = userConnection;
			DBConfigurationSection generalSection = dbSettings == null ? null : dbSettings.GeneralSection;
			_useOrderNullsPosition = generalSection == null ? null : generalSection.UseOrderNullsPosition;
		}

		/// <summary>
		/// Добавляет имя параметра (или, при построении параметров как значений, его значение).
		/// </summary>
		public void BuildParameterNameSqlText(StringBuilder sb, QueryParameter parameter) {
			if (_buildParametersAsValue) {
				sb.Append(FormatLiteral(parameter.Value));
				return;
			}
			sb.Append(ParameterMarker).Append(parameter.Name);
		}

		/// <summary>
		/// Возвращает текст побитовой операции над целочисленным значением колонки и выражением.
		/// </summary>
		/// <param name="columnName">Имя колонки (левый операнд).</param>
		/// <param name="operation">Операция.</param>
		/// <param name="rightOperandSqlText">Текст SQL правого операнда.</param>
		public string GetBitwiseOperationSqlText(string columnName, BitwiseOperation operation,
				string rightOperandSqlText) {
			var sb = new StringBuilder("(CAST(");
			BuildObjectNameSqlText(sb, columnName);
			sb.Append(" AS INTEGER)");
			sb.Append(operation == BitwiseOperation.Or ? " | " : " & ");
			sb.Append("CAST(").Append(rightOperandSqlText).Append(" AS INTEGER))");
			return sb.ToString();
		}

		/// <summary>
		/// Признак, что значения данного типа сравниваются только через LIKE.
		/// </summary>
		public bool GetIsOnlyLikeComparison(DataValueType dataValueType) {
			return false;
		}

		/// <summary>
		/// Возвращает текст запроса идентификатора рабочего пространства по его номеру
		/// (параметр WorkspaceNumber).
		/// </summary>
		public string GetWorkspaceIdByNumberSelectSqlText() {
			return "SELECT \"Id\" FROM \"SysWorkspace\" WHERE \"Number\" = @WorkspaceNumber";
		}

		/// <summary>
		/// Возвращает запрос идентификаторов пользователя и всех организационных ролей, в которые он
		/// входит (колонка Id).
		/// </summary>
		public IDBReadableCommand GetAdminUnitListQuery(Guid userId) {
			return new CustomQuery(UserConnection,
				"SELECT CAST(@UserId AS uuid) AS \"Id\" UNION SELECT \"SysAdminUnitRoleId\" FROM \"SysAdminUnitInRole\"" +
				" WHERE \"SysAdminUnitId\" = @UserId")
				.WithParameter("UserId", userId);
		}

		/// <summary>
		/// Возвращает запрос организационных ролей пользователя, для которых нет записей
		/// в SysUserInRole (колонка Id).
		/// </summary>
		public IDBReadableCommand GetAdminUnitListWithoutUserTypesQuery(Guid userId) {
			return new CustomQuery(UserConnection,
				"SELECT \"SysAdminUnitRoleId\" AS \"Id\" FROM \"SysAdminUnitInRole\"" +
				" WHERE \"SysAdminUnitId\" = @UserId AND NOT EXISTS (SELECT 1 FROM \"SysUserInRole\"" +
				" WHERE \"SysUserInRole\".\"SysUserId\" = @UserId" +
				" AND \"SysUserInRole\".\"SysRoleId\" = \"SysAdminUnitInRole\".\"SysAdminUnitRoleId\")")
				.WithParameter("UserId", userId);
		}

		/// <summary>
		/// Возвращает текст запроса числа таблиц с именем @EntitySchemaName в схеме @DBSchemaName.
		/// </summary>
		public string GetIsEntitySchemaExistSqlText() {
			return "SELECT COUNT(*) FROM information_schema.tables" +
				" WHERE table_schema = @DBSchemaName AND table_name = @EntitySchemaName";
		}

		/// <summary>
		/// Возвращает текст запроса колонок таблицы @EntitySchemaName в схеме @DBSchemaName.
		/// </summary>
		public string GetColumnListQuerySqlText() {
			return "SELECT column_name AS \"COLUMN_NAME\", data_type AS \"DATA_TYPE\"," +
				" character_maximum_length AS \"DATA_LENGTH\", numeric_precision AS \"DATA_PRECISION\"," +
				" numeric_scale AS \"DATA_SCALE\", column_default AS \"DATA_DEFAULT\"" +
				" FROM information_schema.columns" +
				" WHERE table_schema = @DBSchemaName AND table_name = @EntitySchemaName ORDER BY ordinal_position";
		}

		/// <summary>
		/// Возвращает текст запроса колонок индексов (кроме первичного ключа) таблицы
		/// @EntitySchemaName в схеме @DBSchemaName.
		/// </summary>
		public string GetIndexesQuerySqlText() {
			return "SELECT i.relname AS \"INDEX_NAME\", a.attname AS \"COLUMN_NAME\", ix.indisunique AS \"IS_UNIQUE\"" +
				" FROM pg_class t" +
				" INNER JOIN pg_namespace n ON n.oid = t.relnamespace" +
				" INNER JOIN pg_index ix ON ix.indrelid = t.oid" +
				" INNER JOIN pg_class i ON i.oid = ix.indexrelid" +
				" INNER JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = ANY(ix.indkey)" +
				" WHERE n.nspname = @DBSchemaName AND t.relname = @EntitySchemaName AND NOT ix.indisprimary" +
				" ORDER BY i.relname, array_position(CAST(ix.indkey AS int2[]), a.attnum)";
		}

		/// <summary>
		/// Возвращает текст дописывания данных @data в двоичную колонку записи @id.
		/// </summary>
		public string GetAppendBlobSqlText(string entitySchemaName, string columnName) {
			var sb = new StringBuilder("UPDATE ");
			BuildObjectNameSqlText(sb, entitySchemaName);
			sb.Append(" SET ");
			BuildObjectNameSqlText(sb, columnName);
			sb.Append(" = COALESCE(");
			BuildObjectNameSqlText(sb, columnName);
			sb.Append(", CAST('' AS bytea)) || @data WHERE \"Id\" = @id");
			return sb.ToString();
		}

		/// <summary>
		/// Возвращает значение по умолчанию колонки в том виде, в каком его показывает сервер.
		/// Значение по умолчанию, которое вычисляет приложение (не константа), на сервере не
		/// задается, и для него возвращается значение сервера без изменений.
		/// </summary>
		/// <param name="column">Колонка схемы.</param>
		/// <param name="dbDefaultValue">Значение по умолчанию колонки таблицы.</param>
		public string GetColumnDefValue(EntitySchemaColumn column, string dbDefaultValue) {
			if (!column.HasConstDefValue) {
				return dbDefaultValue;
			}
			object value = column.DefValue.Value;
			if (value == null) {
				return null;
			}
			if (value is bool) {
				return (bool)value ? "true" : "false";
			}
			if (value is Guid) {
				return "'" + value + "'::uuid";
			}
			if (value is string) {
				var textType = column.DataValueType as TextDataValueType;
				string typeName = textType != null && textType.Size > 0 ? "character varying" : "text";
				return "'" + ((string)value).Replace("'", "''") + "'::" + typeName;
			}
			return FormatLiteral(value);
		}

		#region DataValueType

		/// <summary>
		/// Задает тип, размер и точность базы данных для типа данных имени объекта базы данных.
		/// </summary>
		public void InitializeDataValueDBData(DBObjectNameDataValueType dataValueType) {
			dataValueType.DBType = DbType.String;
			dataValueType.DBSize = dataValueType.Size;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Задает тип, размер и точность базы данных для текстового типа данных.
		/// </summary>
		public void InitializeDataValueDBData(TextDataValueType dataValueType) {
			dataValueType.DBType = DbType.String;
			dataValueType.DBSize = dataValueType.Size;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Задает тип, размер и точность базы данных для целочисленного типа данных.
		/// </summary>
		public void InitializeDataValueDBData(IntegerDataValueType dataValueType) {
			dataValueType.DBType = DbType.Int32;
			dataValueType.DBSize = 4;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Задает тип, размер и точность базы данных для дробного типа данных.
		/// </summary>
		public void InitializeDataValueDBData(FloatDataValueType dataValueType) {
			dataValueType.DBType = DbType.Decimal;
			dataValueType.DBSize = dataValueType.Size;
			dataValueType.DBPrecision = dataValueType.Precision;
		}

		/// <summary>
		/// Строит тип колонки для имени объекта базы данных.
		/// </summary>
		public void BuildDBObjectNameDataValueTypeSqlText(StringBuilder sb, DBObjectNameDataValueType dataValueType) {
			sb.Append("VARCHAR(").Append(dataValueType.Size.ToString(CultureInfo.InvariantCulture)).Append(')');
		}

		/// <summary>
		/// Строит тип колонки для текста: VARCHAR(n) или TEXT для текста без ограничения длины.
		/// </summary>
		public void BuildTextDataValueTypeSqlText(StringBuilder sb, TextDataValueType dataValueType) {
			if (dataValueType.IsMaxSize || dataValueType.Size <= 0) {
				sb.Append("TEXT");
				return;
			}
			sb.Append("VARCHAR(").Append(dataValueType.Size.ToString(CultureInfo.InvariantCulture)).Append(')');
		}

		/// <summary>
		/// Строит тип колонки для целого числа.
		/// </summary>
		public void BuildIntegerDataValueTypeSqlText(StringBuilder sb, IntegerDataValueType dataValueType) {
			sb.Append("INTEGER");
		}

		/// <summary>
		/// Строит тип колонки для дробного числа.
		/// </summary>
		public void BuildFloatDataValueTypeSqlText(StringBuilder sb, FloatDataValueType dataValueType) {
			sb.Append("NUMERIC(").Append(dataValueType.Size.ToString(CultureInfo.InvariantCulture)).Append(", ")
				.Append(dataValueType.Precision.ToString(CultureInfo.InvariantCulture)).Append(')');
		}

		/// <summary>
		/// Задает тип базы данных для уникального идентификатора.
		/// </summary>
		public void InitializeDataValueDBData(GuidDataValueType dataValueType) {
			dataValueType.DBType = DbType.Guid;
			dataValueType.DBSize = 16;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Задает тип базы данных для логического типа данных.
		/// </summary>
		public void InitializeDataValueDBData(BooleanDataValueType dataValueType) {
			dataValueType.DBType = DbType.Boolean;
			dataValueType.DBSize = 1;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Задает тип базы данных для даты и времени.
		/// </summary>
		public void InitializeDataValueDBData(DateTimeDataValueType dataValueType) {
			dataValueType.DBType = DbType.DateTime;
			dataValueType.DBSize = 8;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Задает тип базы данных для двоичных данных.
		/// </summary>
		public void InitializeDataValueDBData(BinaryDataValueType dataValueType) {
			dataValueType.DBType = DbType.Binary;
			dataValueType.DBSize = 0;
			dataValueType.DBPrecision = 0;
		}

		/// <summary>
		/// Строит тип колонки для уникального идентификатора.
		/// </summary>
		public void BuildGuidDataValueTypeSqlText(StringBuilder sb, GuidDataValueType dataValueType) {
			sb.Append("UUID");
		}

		/// <summary>
		/// Строит тип колонки для логического значения.
		/// </summary>
		public void BuildBooleanDataValueTypeSqlText(StringBuilder sb, BooleanDataValueType dataValueType) {
			sb.Append("BOOLEAN");
		}

		/// <summary>
		/// Строит тип колонки для даты и времени.
		/// </summary>
		public void BuildDateTimeDataValueTypeSqlText(StringBuilder sb, DateTimeDataValueType dataValueType) {
			sb.Append("TIMESTAMP");
		}

		/// <summary>
		/// Строит тип колонки для двоичных данных.
		/// </summary>
		public void BuildBinaryDataValueTypeSqlText(StringBuilder sb, BinaryDataValueType dataValueType) {
			sb.Append("BYTEA");
		}

		#endregion

		#region Hints

		/// <summary>
		/// Подсказка ForceSeek: у PostgreSQL нет подсказок планировщику, текст не добавляется.
		/// </summary>
		public void BuildForceSeekHintSqlText(StringBuilder sb, ForceSeekHint hint) {
		}

		/// <summary>
		/// Подсказка индекса: у PostgreSQL нет подсказок планировщику, текст не добавляется.
		/// </summary>
		public void BuildIndexHintSqlText(StringBuilder sb, IndexHint hint) {
		}

		/// <summary>
		/// Подсказка NoLock: чтение в PostgreSQL не блокируется записью, текст не добавляется.
		/// </summary>
		public void BuildNoLockHintSqlText(StringBuilder sb, NoLockHint hint) {
		}

		/// <summary>
		/// Подсказка RowLock: PostgreSQL и так блокирует изменяемые строки, текст не добавляется.
		/// </summary>
		public void BuildRowLockHintSqlText(StringBuilder sb, RowLockHint hint) {
		}

		#endregion

		#region Query functions

		/// <summary>
		/// Строит агрегирующую функцию.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, AggregationQueryFunction function) {
			sb.Append(GetAggregationFunctionName(function.AggregationType)).Append('(');
			if (function.AggregationEvalType == AggregationEvalType.Distinct) {
				sb.Append("DISTINCT ");
			}
			if (function.Expression == null) {
				sb.Append('*');
			} else {
				BuildColumnExpressionSqlText(sb, function.Expression, false);
			}
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию замены NULL.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, IsNullQueryFunction function) {
			sb.Append("COALESCE(");
			BuildColumnExpressionSqlText(sb, function.CheckExpression, false);
			sb.Append(", ");
			BuildColumnExpressionSqlText(sb, function.ReplacementExpression, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию создания уникального идентификатора.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, CreateGuidQueryFunction function) {
			sb.Append("gen_random_uuid()");
		}

		/// <summary>
		/// Строит функцию текущей даты и времени сервера.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, CurrentDateTimeQueryFunction function) {
			sb.Append("LOCALTIMESTAMP");
		}

		/// <summary>
		/// Строит функцию приведения типа.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, CastQueryFunction function) {
			sb.Append("CAST(");
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(" AS ");
			function.CastType.BuildSqlText(sb, this);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию первого непустого значения.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, CoalesceQueryFunction function) {
			sb.Append("COALESCE(");
			AppendList(sb, function.Expressions, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию соединения строк.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, ConcatQueryFunction function) {
			sb.Append("CONCAT(");
			AppendList(sb, function.Expressions, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит вызов функции базы данных по имени.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, CustomQueryFunction function) {
			sb.Append(function.FunctionName).Append('(');
			AppendList(sb, function.Expressions, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию размера значения в байтах.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, DataLengthQueryFunction function) {
			sb.Append("OCTET_LENGTH(");
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию прибавления интервала к дате.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, DateAddQueryFunction function) {
			sb.Append('(');
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(" + ");
			if (function.NumberExpression != null) {
				sb.Append('(');
				BuildColumnExpressionSqlText(sb, function.NumberExpression, false);
				sb.Append(')');
			} else {
				sb.Append(function.Number.ToString(CultureInfo.InvariantCulture));
			}
			sb.Append(" * INTERVAL '1 ").Append(GetIntervalName(function.Interval)).Append("')");
		}

		/// <summary>
		/// Строит оконную функцию: внутренняя функция по всем строкам результата.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, WindowQueryFunction function) {
			BuildColumnExpressionSqlText(sb, function.InnerExpression, false);
			sb.Append(" OVER ()");
		}

		/// <summary>
		/// Строит функцию разницы дат в указанных единицах.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, DateDiffQueryFunction function) {
			var start = new StringBuilder();
			BuildColumnExpressionSqlText(start, function.StartDateExpression, false);
			var end = new StringBuilder();
			BuildColumnExpressionSqlText(end, function.EndDateExpression, false);
			switch (function.Interval) {
				case DateDiffQueryFunctionInterval.Year:
					sb.AppendFormat("(DATE_PART('year', {1}) - DATE_PART('year', {0}))", start, end);
					break;
				case DateDiffQueryFunctionInterval.Month:
					sb.AppendFormat("((DATE_PART('year', {1}) - DATE_PART('year', {0})) * 12" +
						" + DATE_PART('month', {1}) - DATE_PART('month', {0}))", start, end);
					break;
				case DateDiffQueryFunctionInterval.Day:
					sb.AppendFormat("(CAST({1} AS date) - CAST({0} AS date))", start, end);
					break;
				case DateDiffQueryFunctionInterval.Hour:
					sb.AppendFormat("FLOOR(EXTRACT(EPOCH FROM (DATE_TRUNC('hour', {1}) - DATE_TRUNC('hour', {0}))) / 3600)",
						start, end);
					break;
				default:
					sb.AppendFormat("FLOOR(EXTRACT(EPOCH FROM (DATE_TRUNC('minute', {1}) - DATE_TRUNC('minute', {0}))) / 60)",
						start, end);
					break;
			}
		}

		/// <summary>
		/// Строит функцию части даты.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, DatePartQueryFunction function) {
			var expression = new StringBuilder();
			BuildColumnExpressionSqlText(expression, function.Expression, false);
			if (function.UseUtcOffset && function.UtcOffset.HasValue) {
				expression.Insert(0, '(').Append(" + ")
					.Append(function.UtcOffset.Value.ToString(CultureInfo.InvariantCulture))
					.Append(" * INTERVAL '1 minute')");
			}
			switch (function.Interval) {
				case DatePartQueryFunctionInterval.Weekday:
					// Sunday is day 1, as on the other engines of the platform.
					sb.Append("(CAST(EXTRACT(DOW FROM ").Append(expression).Append(") AS INTEGER) + 1)");
					break;
				case DatePartQueryFunctionInterval.HourMinute:
					sb.Append("(CAST(EXTRACT(HOUR FROM ").Append(expression).Append(") AS INTEGER) * 100 + ")
						.Append("CAST(EXTRACT(MINUTE FROM ").Append(expression).Append(") AS INTEGER))");
					break;
				default:
					sb.Append("CAST(EXTRACT(").Append(GetIntervalName(function.Interval).ToUpperInvariant())
						.Append(" FROM ").Append(expression).Append(") AS INTEGER)");
					break;
			}
		}

		/// <summary>
		/// Строит функцию длины строки.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, LengthQueryFunction function) {
			sb.Append("LENGTH(");
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию подстроки.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, SubstringQueryFunction function) {
			sb.Append("SUBSTRING(");
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(" FROM ");
			BuildColumnExpressionSqlText(sb, function.StartExpression, false);
			if (function.LengthExpression != null) {
				sb.Append(" FOR ");
				BuildColumnExpressionSqlText(sb, function.LengthExpression, false);
			}
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию удаления пробелов по краям строки.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, TrimQueryFunction function) {
			sb.Append("TRIM(");
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(')');
		}

		/// <summary>
		/// Строит функцию перевода строки в верхний регистр.
		/// </summary>
		public void BuildQueryFunctionSqlText(StringBuilder sb, UpperQueryFunction function) {
			sb.Append("UPPER(");
			BuildColumnExpressionSqlText(sb, function.Expression, false);
			sb.Append(')');
		}

		#endregion

		#region Queries

		/// <summary>
		/// Строит текст запроса на выборку.
		/// </summary>
		public void BuildQuerySqlText(StringBuilder sb, Select select) {
			BuildParametersAsValueScope(select.BuildParametersAsValue, () => BuildSelectSqlText(sb, select));
		}

		/// <summary>
		/// Возвращает текст запроса на выборку.
		/// </summary>
		public string GetQuerySqlText(Select select) {
			var sb = new StringBuilder();
			BuildQuerySqlText(sb, select);
			return sb.ToString();
		}

		/// <summary>
		/// Возвращает текст иерархического запроса (рекурсивное общее табличное выражение): строки
		/// запроса, отобранные начальным условием, и связанные с ними по колонкам
		/// <see cref="HierarchicalSelectOptions.PrimaryColumnName"/> и
		/// <see cref="HierarchicalSelectOptions.ParentColumnName"/> (вверх — родители, вниз — дочерние).
		/// </summary>
		public string GetQuerySqlText(Select select, HierarchicalSelectOptions hierarchicalSelectOptions) {
			select.InitializeParameters();
			var sb = new StringBuilder();
			BuildParametersAsValueScope(select.BuildParametersAsValue,
				() => BuildHierarchicalSelectSqlText(sb, select, hierarchicalSelectOptions));
			return sb.ToString();
		}

		/// <summary>
		/// Строит текст запроса на вставку.
		/// </summary>
		public void BuildQuerySqlText(StringBuilder sb, Insert insert) {
			BuildParametersAsValueScope(insert.BuildParametersAsValue, () => {
				sb.Append("INSERT INTO ");
				BuildModifySourceSqlText(sb, insert.Source);
				if (insert.ColumnValues.Count == 0) {
					sb.Append(" DEFAULT VALUES");
					return;
				}
				sb.Append(" (");
				var values = new StringBuilder();
				for (int i = 0; i < insert.ColumnValues.Count; i++) {
					ModifyQueryColumnValue columnValue = insert.ColumnValues[i];
					if (i > 0) {
						sb.Append(", ");
						values.Append(", ");
					}
					BuildObjectNameSqlText(sb, columnValue.SourceColumnAlias);
					BuildColumnExpressionSqlText(values, columnValue.ValueExpression, false);
				}
				sb.Append(") VALUES (").Append(values).Append(')');
			});
		}

		/// <summary>
		/// Возвращает текст запроса на вставку.
		/// </summary>
		public string GetQuerySqlText(Insert insert) {
			var sb = new StringBuilder();
			BuildQuerySqlText(sb, insert);
			return sb.ToString();
		}

		/// <summary>
		/// Строит текст запроса на вставку результата выборки.
		/// </summary>
		public void BuildQuerySqlText(StringBuilder sb, InsertSelect insertSelect) {
			BuildParametersAsValueScope(insertSelect.BuildParametersAsValue, () => {
				sb.Append("INSERT INTO ");
				BuildModifySourceSqlText(sb, insertSelect.Source);
				if (insertSelect.Columns.Count > 0) {
					sb.Append(" (");
					for (int i = 0; i < insertSelect.Columns.Count; i++) {
						if (i > 0) {
							sb.Append(", ");
						}
						BuildObjectNameSqlText(sb, insertSelect.Columns[i].SourceColumnAlias);
					}
					sb.Append(')');
				}
				sb.Append(' ');
				BuildSelectSqlText(sb, insertSelect.Select);
			});
		}

		/// <summary>
		/// Возвращает текст запроса на вставку результата выборки.
		/// </summary>
		public string GetQuerySqlText(InsertSelect insertSelect) {
			var sb = new StringBuilder();
			BuildQuerySqlText(sb, insertSelect);
			return sb.ToString();
		}

		/// <summary>
		/// Строит текст запроса на изменение.
		/// </summary>
		public void BuildQuerySqlText(StringBuilder sb, Update update) {
			BuildParametersAsValueScope(update.BuildParametersAsValue, () => {
				sb.Append("UPDATE ");
				BuildModifySourceSqlText(sb, update.Source);
				sb.Append(" SET ");
				for (int i = 0; i < update.ColumnValues.Count; i++) {
					ModifyQueryColumnValue columnValue = update.ColumnValues[i];
					if (i > 0) {
						sb.Append(", ");
					}
					BuildObjectNameSqlText(sb, columnValue.SourceColumnAlias);
					sb.Append(" = ");
					BuildColumnExpressionSqlText(sb, columnValue.ValueExpression, false);
				}
				BuildWhereSqlText(sb, update);
			});
		}

		/// <summary>
		/// Возвращает текст запроса на изменение.
		/// </summary>
		public string GetQuerySqlText(Update update) {
			var sb = new StringBuilder();
			BuildQuerySqlText(sb, update);
			return sb.ToString();
		}

		/// <summary>
		/// Строит текст запроса на удаление.
		/// </summary>
		public void BuildQuerySqlText(StringBuilder sb, Delete delete) {
			BuildParametersAsValueScope(delete.BuildParametersAsValue, () => {
				sb.Append("DELETE FROM ");
				BuildModifySourceSqlText(sb, delete.Source);
				BuildWhereSqlText(sb, delete);
			});
		}

		/// <summary>
		/// Возвращает текст запроса на удаление.
		/// </summary>
		public string GetQuerySqlText(Delete delete) {
			var sb = new StringBuilder();
			BuildQuerySqlText(sb, delete);
			return sb.ToString();
		}

		/// <summary>
		/// Строит текст вызова функции базы данных с параметрами в порядке их задания.
		/// </summary>
		public void BuildQuerySqlText(StringBuilder sb, StoredProcedure storedProcedure) {
			BuildParametersAsValueScope(storedProcedure.BuildParametersAsValue, () => {
				sb.Append("SELECT * FROM ");
				if (!string.IsNullOrEmpty(storedProcedure.PackageName)) {
					BuildObjectNameSqlText(sb, storedProcedure.PackageName);
					sb.Append('.');
				}
				BuildObjectNameSqlText(sb, storedProcedure.Name);
				sb.Append('(');
				if (storedProcedure.HasExpressions) {
					AppendList(sb, storedProcedure.Expressions, false);
				}
				sb.Append(')');
			});
		}

		/// <summary>
		/// Возвращает текст вызова функции базы данных.
		/// </summary>
		public string GetQuerySqlText(StoredProcedure storedProcedure) {
			var sb = new StringBuilder();
			BuildQuerySqlText(sb, storedProcedure);
			return sb.ToString();
		}

		#endregion

		#endregion
	}

	#endregion
}
