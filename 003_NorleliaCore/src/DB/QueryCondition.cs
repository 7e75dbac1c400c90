namespace Norlelia.Core.DB {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	#region Class: QueryCondition

	/// <summary>
	/// Класс, представляющий логическое условие в операторе SQL.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming",
		"CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Соответствует спецификации")]
	public class QueryCondition : Collection<QueryCondition>, ICloneable {
		/// <summary>
		/// Set only by the constructors, by ShallowCopyProperites and by WrapBlock. Every fluent
		/// method that returns the parent query returns this field as it stands, so a condition
		/// built with a constructor that does not take a query returns null from those methods.
		/// </summary>
		private Query _parentQuery;
		/// <summary>
		/// Created lazily by RightExpressions. It stays null until something reads that property,
		/// which lets HasRightExpressions and the copy constructor tell "never touched" apart from
		/// "touched but empty" without allocating.
		/// </summary>
		private QueryColumnExpressionCollection _rightExpressions;

		#region Constructors: Public

		/// <summary>
		/// Leaves every member at its default: no parent query, no left expression, no right
		/// expressions. The condition type and logical operation are the enum defaults, not the
		/// values InitializeProperites assigns.
		/// </summary>
		public QueryCondition() {
		}

		/// <summary>
		/// Создает условие используя родительский запрос.
		/// </summary>
		/// <param name="parentQuery">Родительский запрос.</param>
		public QueryCondition(Query parentQuery) {
			// The parent query is what every comparison method returns and what OpenBlock uses to
			// register nested conditions. A condition made here without a query cannot open
			// blocks.
			_parentQuery = parentQuery;
		}

		/// <summary>
		/// Создает объект с указанным типом.
		/// </summary>
		/// <param name="conditionType">Тип условного выражения.</param>
		public QueryCondition(QueryConditionType conditionType) {
			// Only the type is set. The parent query stays null, so comparison methods called on
			// this instance return null rather than a query.
			ConditionType = conditionType;
		}

		/// <summary>
		/// Создает условие используя левое выражение колонки.
		/// </summary>
		/// <param name="leftExpression">Левая часть выражения КОЛОНКИ.</param>
		public QueryCondition(QueryColumnExpression leftExpression) {
			// The expression is stored by reference, not copied. Later changes to the passed
			// object show up in this condition.
			LeftExpression = leftExpression;
		}

		/// <summary>
		/// Создает объект, копию указанного объекта
		/// </summary>
		/// <param name="source">Объект-источник</param>
		public QueryCondition(QueryCondition source) {
			// Deep copy. Each nested condition is cloned through this same constructor, so a whole
			// block tree is duplicated recursively. The copy never shares child conditions with
			// the source.
			foreach (var condition in source) {
				Add(new QueryCondition(condition));
			}
			// The parent query is the one field not duplicated. The copy points at the same query
			// object as the source, so methods that return or use the query still reach the
			// original query.
			_parentQuery = source._parentQuery;
			Name = source.Name;
			ConditionType = source.ConditionType;
			IsNot = source.IsNot;
			LogicalOperation = source.LogicalOperation;
			// A null left expression stays null in the copy. Only a present expression is wrapped
			// in a new QueryColumnExpression.
			var leftExpression = source.LeftExpression;
			if (leftExpression != null) {
				LeftExpression = new QueryColumnExpression(leftExpression);
			}
			// Reads the backing field rather than RightExpressions, so copying does not force the
			// source to allocate an empty collection. A never-created collection stays null in the
			// copy as well.
			var rightExpressions = source._rightExpressions;
			if (rightExpressions != null) {
				_rightExpressions = new QueryColumnExpressionCollection(rightExpressions);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает родительский запрос.
		/// </summary>
		public Query ParentQuery {
			// Read-only from outside. Only construction, ShallowCopyProperites and WrapBlock
			// change which query a condition belongs to.
			get { return _parentQuery; }
		}

		/// <summary>
		/// Возвращает или задает имя условия.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Возвращает или задает тип выражения.
		/// </summary>
		public QueryConditionType ConditionType { get; set; }

		/// <summary>
		/// Возвращает или задает признак отрицания.
		/// </summary>
		public bool IsNot { get; set; }

		/// <summary>
		/// Возвращает или задает логическую операцию.
		/// </summary>
		public LogicalOperation LogicalOperation { get; set; }

		/// <summary>
		/// Возвращает или задает левую часть выражения.
		/// </summary>
		public QueryColumnExpression LeftExpression { get; set; }

		/// <summary>
		/// Возвращает правые части выражения.
		/// </summary>
		public QueryColumnExpressionCollection RightExpressions {
			// First access creates and keeps an empty collection. Reading this property therefore
			// changes the instance, and HasRightExpressions is the way to test for right operands
			// without that side effect.
			get { return _rightExpressions ?? (_rightExpressions = new QueryColumnExpressionCollection()); }
		}

		/// <summary>
		/// Возвращает признак наличия правых части исходного выражения.
		/// </summary>
		public bool HasRightExpressions {
			// False both when the collection was never created and when it exists with zero items.
			// Because it reads the field, calling it never creates the collection.
			get { return _rightExpressions != null && _rightExpressions.Count > 0; }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Moves state from source into this instance by reference. Child conditions are added with
		/// CollectionUtilities.AddRange, and the left expression and right expression collection
		/// become the same objects as in source. After this the two conditions share those objects,
		/// so only one of them should go on being edited.
		/// </summary>
		private void ShallowCopyProperites(QueryCondition source) {
			CollectionUtilities.AddRange(this, source);
			// Copies the parent query along with the other fields, so the receiver ends up
			// attached to the same query as the source.
			_parentQuery = source._parentQuery;
			Name = source.Name;
			ConditionType = source.ConditionType;
			IsNot = source.IsNot;
			LogicalOperation = source.LogicalOperation;
			LeftExpression = source.LeftExpression;
			_rightExpressions = source._rightExpressions;
		}

		/// <summary>
		/// Resets this instance to an empty Blank condition joined with And. Clear drops every
		/// nested condition first, so anything that still needs them must have taken references
		/// before this call.
		/// </summary>
		private void InitializeProperites() {
			// Removes child conditions from this collection only. Objects already handed to
			// another condition by ShallowCopyProperites keep living there.
			Clear();
			_parentQuery = null;
			Name = null;
			ConditionType = QueryConditionType.Blank;
			IsNot = false;
			LogicalOperation = LogicalOperation.And;
			LeftExpression = null;
			// Setting the field to null, rather than clearing the collection, keeps any collection
			// that was handed over intact for the condition that now holds it.
			_rightExpressions = null;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns a deep copy through the copy constructor. Nested conditions and expressions are
		/// duplicated, but the parent query reference is shared with the original.
		/// </summary>
		public object Clone() {
			return new QueryCondition(this);
		}

		/// <summary>
		/// Изменяет тип выражения на отрицание.
		/// </summary>
		/// <returns>Возвращает текущий объект.</returns>
		public QueryCondition Not() {
			// Only sets the flag. Calling it twice still leaves a single negation, and no method
			// shown here clears the flag again.
			IsNot = true;
			return this;
		}

		/// <summary>
		/// Открывает блок.
		/// </summary>
		/// <returns>Возвращает новое условие - вложенное блоком.</returns>
		public QueryCondition OpenBlock() {
			// The new block condition inherits this condition's parent query. When _parentQuery is
			// null, the next line throws NullReferenceException before anything is registered.
			var result = new QueryCondition(_parentQuery);
			// Registering the block with the query is what makes later conditions land inside it.
			// The result is returned so the caller can keep building in the block.
			_parentQuery.AddBlockConditionToCurrentWithCheck(result);
			return result;
		}

		/// <summary>
		/// Открывает блок для нового условия.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(string sourceColumnAlias) {
			// The block is opened first, so the condition created next goes inside it and not
			// beside it. Swapping the two steps would place the new condition at the outer level.
			OpenBlock();
			// Returns the newly added inner condition and not the block itself, so the chain goes
			// on with a comparison method on that inner condition.
			return _parentQuery.AddConditionToCurrentWithCheck(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Открывает блок для нового условия.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(string sourceAlias, string sourceColumnAlias) {
			OpenBlock();
			return _parentQuery.AddConditionToCurrentWithCheck(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Открывает блок для нового условия, используя подзапрос - инструкцию SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(Select subSelect) {
			OpenBlock();
			return _parentQuery.AddConditionToCurrentWithCheck(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Открывает блок для нового условия, используя запрос.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(Query subSelectQuery) {
			OpenBlock();
			return _parentQuery.AddConditionToCurrentWithCheck(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Открывает блок для нового условия, используя параметр.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(QueryParameter parameter) {
			OpenBlock();
			return _parentQuery.AddConditionToCurrentWithCheck(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Открывает блок для нового условия, используя выражение колонки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(QueryColumnExpression columnExpression) {
			// Passes the given expression unchanged. The query receives the caller's instance, not
			// a copy.
			OpenBlock();
			return _parentQuery.AddConditionToCurrentWithCheck(columnExpression);
		}

		/// <summary>
		/// Открывает блок для нового условия, используя конвертируемое в выражение колонки выражение.
		/// </summary>
		/// <param name="expression">Конвертируемое в выражение колонки выражение.</param>
		/// <returns>Возвращает новое условие.</returns>
		public QueryCondition OpenBlock(IQueryColumnExpressionConvertible expression) {
			OpenBlock();
			// A null argument throws NullReferenceException here, after the block has already been
			// opened on the query.
			return _parentQuery.AddConditionToCurrentWithCheck(expression.GetQueryColumnExpression());
		}

		/// <summary>
		/// Закрывает блок, созданный методом OpenBlock.
		/// </summary>
		/// <returns>Возвращает условие, содержащее блок.</returns>
		public QueryCondition WrapBlock() {
			// The new condition receives everything this one held, and this instance then becomes
			// the wrapping block. References held elsewhere to this object now point at the block
			// and no longer at the original comparison.
			var condition = new QueryCondition(_parentQuery);
			// Must come before InitializeProperites. Clearing first would lose the child
			// conditions and expressions that are meant to move into the inner condition.
			condition.ShallowCopyProperites(this);
			// Empties this instance so that its only remaining content is the condition added
			// below.
			InitializeProperites();
			// The outer block keeps the logical operation the original condition had, so it still
			// joins its siblings the same way. Only the inner condition is reset.
			LogicalOperation = condition.LogicalOperation;
			// Being the block's only element, the inner condition is joined with And. Example: an
			// original Or condition becomes an Or block holding one And condition.
			condition.LogicalOperation = LogicalOperation.And;
			ConditionType = QueryConditionType.Block;
			// InitializeProperites nulled the parent query, so it is restored from the moved copy.
			// Without this, the block would return null from fluent methods and could not open
			// further blocks.
			_parentQuery = condition._parentQuery;
			// The single child is the moved original. Any name, negation and right operands now
			// live on the child and not on the block.
			Add(condition);
			return this;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на значение null.
		/// </summary>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNull() {
			// Takes no right operand. Any right expressions added earlier are left in place.
			ConditionType = QueryConditionType.IsNull;
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на эквивалентность с параметром.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(string sourceColumnAlias) {
			// Each comparison call sets the type and appends one right operand. Calling two
			// comparisons in a row overwrites the type but keeps both operands in the collection.
			ConditionType = QueryConditionType.Equal;
			// A plain string is added as a column alias and is not treated as a literal value. A
			// literal has to be passed as a QueryParameter.
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима на эквивалентность с параметром.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.Equal;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT  на эквивалентность с параметром.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(Select subSelect) {
			ConditionType = QueryConditionType.Equal;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий запрос на эквивалентность с параметром.
		/// </summary>
		/// <param name="subSelectQuery">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(Query subSelectQuery) {
			ConditionType = QueryConditionType.Equal;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий параметр запроса на эквивалентность с параметром.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(QueryParameter parameter) {
			ConditionType = QueryConditionType.Equal;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение колонки на эквивалентность с параметром.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Equal;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение, конвертируемое в выражение колонки, на эквивалентность с параметром.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsEqual(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.Equal;
			// A null expression throws NullReferenceException only after ConditionType has already
			// been changed.
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на неэквивалентность с параметром.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(string sourceColumnAlias) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима на неэквивалентность с параметром.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT на неэквивалентность с параметром.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(Select subSelect) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий запрос на неэквивалентность с параметром.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(Query subSelectQuery) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий параметр запроса на неэквивалентность с параметром.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(QueryParameter parameter) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение колонки на неэквивалентность с параметром.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение, конвертируемое в выражение колонки, на неэквивалентность с параметром.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsNotEqual(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.NotEqual;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на больше чем параметр.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(string sourceColumnAlias) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима на больше чем параметр.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT на больше чем параметр.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(Select subSelect) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий запрос на больше чем параметр.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(Query subSelectQuery) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий параметр запроса на больше чем параметр.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(QueryParameter parameter) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение колонки на больше чем параметр.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение, конвертируемое в выражение колонки, на больше чем параметр.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreater(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.Greater;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на больше чем или равно параметру.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(string sourceColumnAlias) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима на больше чем или равно параметру.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT на больше чем или равно параметру.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(Select subSelect) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий запрос на больше чем или равно параметру.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(Query subSelectQuery) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий параметр запроса на больше чем или равно параметру.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(QueryParameter parameter) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение колонки на больше чем или равно параметру.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение, конвертируемое в выражение колонки, на больше чем или равно параметру.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsGreaterOrEqual(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.GreaterOrEqual;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки меньше чем параметр.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(string sourceColumnAlias) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима меньше чем параметр.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT меньше чем параметр.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(Select subSelect) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий запрос меньше чем параметр.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(Query subSelectQuery) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий параметр запроса меньше чем параметр.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(QueryParameter parameter) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение колонки меньше чем параметр.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение, конвертируемое в выражение колонки, меньше чем параметр.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLess(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.Less;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на меньше чем или равно параметру.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(string sourceColumnAlias) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима на меньше чем или равно параметру.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT на меньше чем или равно параметру.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(Select subSelect) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий запрос на меньше чем или равно параметру.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(Query subSelectQuery) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий параметр запроса на меньше чем или равно параметру.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(QueryParameter parameter) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение колонки на меньше чем или равно параметру.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущее выражение, конвертируемое в выражение колонки, на меньше чем или равно параметру.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLessOrEqual(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.LessOrEqual;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет текущий источник колонки на включение в интервал.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(string sourceColumnAlias) {
			// Unlike the other comparisons, this returns the condition itself and not the query,
			// so that And can supply the second bound. Example: IsBetween(lowParam).And(highParam)
			// leaves two right expressions, the lower bound first.
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(sourceColumnAlias);
			return this;
		}

		/// <summary>
		/// Проверяет текущее имя колонки псевдонима на включение в интервал.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return this;
		}

		/// <summary>
		/// Проверяет текущая инструкция SELECT на включение в интервал.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(Select subSelect) {
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(subSelect);
			return this;
		}

		/// <summary>
		/// Проверяет возвращает результат запроса на включение в интервал.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(Query subSelectQuery) {
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(subSelectQuery);
			return this;
		}

		/// <summary>
		/// Проверяет параметр запроса на включение в интервал.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(QueryParameter parameter) {
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(parameter);
			return this;
		}

		/// <summary>
		/// Проверяет выражение колонки на включение в интервал.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(columnExpression);
			return this;
		}

		/// <summary>
		/// Проверяет выражение, конвертируемое в выражение колонки, на включение в интервал.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает условие.</returns>
		public QueryCondition IsBetween(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.Between;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return this;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение колонки - псевдоним.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(string sourceColumnAlias) {
			// Only appends another right operand and leaves the condition type alone. Between
			// relies on this for its upper bound, and other condition types simply receive an
			// extra operand.
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение колонки - имя псевдонима.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(string sourceAlias, string sourceColumnAlias) {
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение колонки - инструкция SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(Select subSelect) {
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение колонки - запрос.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(Query subSelectQuery) {
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение колонки - параметр запроса.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(QueryParameter parameter) {
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение колонки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(QueryColumnExpression columnExpression) {
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		/// Добавляет к правой части выражения колонок выражение, конвертируемое в выражение колонки.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query And(IQueryColumnExpressionConvertible expression) {
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет на схожесть с источником колонки.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(string sourceColumnAlias) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		///  Проверяет на схожесть с именем колонки псевдонима.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		///  Проверяет на схожесть с инструкцией SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(Select subSelect) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		///  Проверяет на схожесть с запросом.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(Query subSelectQuery) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		///  Проверяет на схожесть с параметром.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(QueryParameter parameter) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		///  Проверяет на схожесть с выражением колонки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		///  Проверяет на схожесть с выражением, конвертируемым в выражение колонки.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query IsLike(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.Like;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Начинается как источник колонки.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(string sourceColumnAlias) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Начинается как имя колонки псевдонима.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Начинается как инструкция SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(Select subSelect) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		///  Начинается как запрос.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(Query subSelectQuery) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		///  Начинается как параметр.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(QueryParameter parameter) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		///  Начинается как выражение колонки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		///  Начинается как выражение, конвертируемое в выражение колонки.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query StartsWith(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.StartWith;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Содержит источник колонки.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(string sourceColumnAlias) {
			// Named ConsistsWith, but it sets the Contain condition type.
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Содержит имя колонки псевдонима.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Содержит инструкцию SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(Select subSelect) {
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		///  Содержит  запрос.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(Query subSelectQuery) {
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		///  Содержит параметр.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(QueryParameter parameter) {
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		///  Содержит выражение колонки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		///  Содержит выражение, конвертируемое в выражение колонки.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query ConsistsWith(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.Contain;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Заканчивается источником колонки.
		/// </summary>
		/// <param name="sourceColumnAlias">Источник колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(string sourceColumnAlias) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Заканчивается именем колонки псевдонима.
		/// </summary>
		/// <param name="sourceAlias">Источник колонки.</param>
		/// <param name="sourceColumnAlias">Имя колонки псевдонима.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(string sourceAlias, string sourceColumnAlias) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(sourceAlias, sourceColumnAlias);
			return _parentQuery;
		}

		/// <summary>
		/// Заканчивается инструкцией SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(Select subSelect) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		///  Заканчивается запросом.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(Query subSelectQuery) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		///  Заканчивается параметром.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(QueryParameter parameter) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(parameter);
			return _parentQuery;
		}

		/// <summary>
		///  Заканчивается выражением колонки.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		/// <summary>
		///  Заканчивается выражением, конвертируемым в выражение колонки.
		/// </summary>
		/// <param name="expression">Параметр.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query EndsWith(IQueryColumnExpressionConvertible expression) {
			ConditionType = QueryConditionType.EndWith;
			RightExpressions.Add(expression.GetQueryColumnExpression());
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, источники колонок входят в эту коллекцию.
		/// </summary>
		/// <param name="sourceColumnAliases">Источники колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(IEnumerable<string> sourceColumnAliases) {
			// Every string in the sequence is added as a column alias, in enumeration order. An
			// empty sequence leaves an In condition with no right operands.
			ConditionType = QueryConditionType.In;
			RightExpressions.AddRange(sourceColumnAliases);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, источники колонок входят в эту коллекцию.
		/// </summary>
		/// <param name="sourceColumnAliases">Источники колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(params string[] sourceColumnAliases) {
			ConditionType = QueryConditionType.In;
			// With the params overload a call with no arguments passes an empty array and produces
			// an In condition with an empty list.
			RightExpressions.AddRange(sourceColumnAliases);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, инструкция SELECT входят в эту коллекцию.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(Select subSelect) {
			ConditionType = QueryConditionType.In;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, запрос входит в эту коллекцию.
		/// </summary>
		/// <param name="subSelectQuery">Запрос.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(Query subSelectQuery) {
			ConditionType = QueryConditionType.In;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, параметры запроса входят в эту коллекцию.
		/// </summary>
		/// <param name="parameters">Параметры.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(IEnumerable<QueryParameter> parameters) {
			ConditionType = QueryConditionType.In;
			RightExpressions.AddRange(parameters);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, параметры запроса входят в эту коллекцию.
		/// </summary>
		/// <param name="parameters">Параметры.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(params QueryParameter[] parameters) {
			ConditionType = QueryConditionType.In;
			RightExpressions.AddRange(parameters);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, выражения колонок входят в эту коллекцию.
		/// </summary>
		/// <param name="columnExpressions">Выражения колонок.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(IEnumerable<QueryColumnExpression> columnExpressions) {
			ConditionType = QueryConditionType.In;
			RightExpressions.AddRange(columnExpressions);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, выражения входят в эту коллекцию.
		/// </summary>
		/// <param name="expressions">Выражения.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(IEnumerable<IQueryColumnExpressionConvertible> expressions) {
			ConditionType = QueryConditionType.In;
			// Each convertible item is turned into a column expression through AddExpressionsRange
			// instead of AddRange, because the items are not column expressions yet.
			RightExpressions.AddExpressionsRange(expressions);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, выражения колонок входят в эту коллекцию.
		/// </summary>
		/// <param name="columnExpressions">Выражения колонок.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(params QueryColumnExpression[] columnExpressions) {
			ConditionType = QueryConditionType.In;
			RightExpressions.AddRange(columnExpressions);
			return _parentQuery;
		}

		/// <summary>
		/// Указывает, выражения входят в эту коллекцию.
		/// </summary>
		/// <param name="expressions">Выражения.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query In(params IQueryColumnExpressionConvertible[] expressions) {
			ConditionType = QueryConditionType.In;
			RightExpressions.AddExpressionsRange(expressions);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет, существует ли значение в результирующем наборе указанной инструкции SELECT.
		/// </summary>
		/// <param name="subSelect">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query Exists(Select subSelect) {
			// The subquery is the only right operand. The left expression, if any, is not used by
			// this method.
			ConditionType = QueryConditionType.Exist;
			RightExpressions.Add(subSelect);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет, существует ли значение в результирующем наборе указанного запроса.
		/// </summary>
		/// <param name="subSelectQuery">Инструкция SELECT.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query Exists(Query subSelectQuery) {
			ConditionType = QueryConditionType.Exist;
			RightExpressions.Add(subSelectQuery);
			return _parentQuery;
		}

		/// <summary>
		/// Проверяет, существует ли значение в результирующем наборе указанного запроса.
		/// </summary>
		/// <param name="columnExpression">Выражение колонки.</param>
		/// <returns>Возвращает родительский запрос.</returns>
		public Query Exists(QueryColumnExpression columnExpression) {
			ConditionType = QueryConditionType.Exist;
			RightExpressions.Add(columnExpression);
			return _parentQuery;
		}

		#endregion

	}

	#endregion
}
