namespace Norlelia.Core.DB {
	using System;
	using System.Text;
	using Norlelia.Common;

	#region Class: QueryFunction

	/// <summary>
	/// Класс, представляющий функцию в операторе SQL.
	/// </summary>
	public abstract class QueryFunction : IQueryColumnExpressionConvertible, IQueryColumnExpressionsCollector, ICloneable {

		#region Methods: Protected

		/// <summary>
		/// Добавляет в коллекцию указанные выражения колонки, используемые в текущем объекте.
		/// </summary>
		/// <param name="collection">Коллекция выражений колонок.</param>
		protected abstract void AddQueryColumnExpressions(QueryColumnExpressionCollection collection);

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает копию текущего объекта.
		/// </summary>
		/// <returns>Возвращает копию текущего объекта.</returns>
		public abstract object Clone();

		/// <summary>
		///  Добавляет в заданный экземпляр класса StringBuilder конструкцию SQL-выражения с учетом специфики
		/// диалекта SQL-выражений текущей СУБД.
		/// </summary>
		/// <param name="sb">Строка, в которую добавляется SQL-выражение.</param>
		/// <param name="dbEngine">СУБД, диалект оператора SQL которой используется при построении выражения.</param>
		public abstract void BuildSqlText(StringBuilder sb, DBEngine dbEngine);
		#endregion

		#region Operators: Public

		/// <summary>
		/// Указывает, что правая часть поля колонки является отрицательной.
		/// </summary>
		/// <param name="operand">Функция запроса.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression Negate(QueryFunction operand) {
			// Wraps the function in a new column expression and marks it negative. The function
			// object itself is not changed and not copied.
			return new QueryColumnExpression(operand) { IsNegative = true };
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является отрицательной.
		/// </summary>
		/// <param name="operand">Функция запроса.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression operator -(QueryFunction operand) {
			// Unary minus, the same as calling Negate.
			return Negate(operand);
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является объединением.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression Add(QueryFunction leftOperand, QueryFunction rightOperand) {
			// The operands are each wrapped in their own column expression and are not cloned.
			// Using the same function on both sides puts one shared instance in two places.
			return new QueryColumnExpression(ArithmeticOperation.Addition, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является объединением.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression operator +(QueryFunction leftOperand, QueryFunction rightOperand) {
			// Builds the same tree as Add. Example: f1 + f2 gives an Addition node whose left
			// operand wraps f1 and whose right operand wraps f2.
			return new QueryColumnExpression(ArithmeticOperation.Addition, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является вычитанием.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression Subtract(QueryFunction leftOperand, QueryFunction rightOperand) {
			return new QueryColumnExpression(ArithmeticOperation.Subtraction, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является вычитанием.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression operator -(QueryFunction leftOperand, QueryFunction rightOperand) {
			// Operand order is kept: f1 - f2 puts f1 on the left, and swapping them changes the
			// result.
			return new QueryColumnExpression(ArithmeticOperation.Subtraction, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является умножением.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression Multiply(QueryFunction leftOperand, QueryFunction rightOperand) {
			return new QueryColumnExpression(ArithmeticOperation.Multiplication, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является умножением.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression operator *(QueryFunction leftOperand, QueryFunction rightOperand) {
			// Delegates to Multiply, so both forms always build the same expression.
			return Multiply(leftOperand, rightOperand);
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является делением.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression Divide(QueryFunction leftOperand, QueryFunction rightOperand) {
			return new QueryColumnExpression(ArithmeticOperation.Division, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Указывает, что правая часть поля колонки является делением.
		/// </summary>
		/// <param name="leftOperand">Левый операнд.</param>
		/// <param name="rightOperand">Правый операнд.</param>
		/// <returns>Возвращает выражение.</returns>
		public static QueryColumnExpression operator /(QueryFunction leftOperand, QueryFunction rightOperand) {
			// Builds a Division node with the left operand as the dividend. Division by zero is
			// left to the database at execution time.
			return new QueryColumnExpression(ArithmeticOperation.Division, new QueryColumnExpression(leftOperand),
				new QueryColumnExpression(rightOperand));
		}

		/// <summary>
		/// Добавляет в коллекцию <paramref name="resultParameters"/> параметры, используемые в текущем объекте.
		/// </summary>
		/// <param name="resultParameters">Коллекция параметров.</param>
		public virtual void AddUsingParameters(QueryParameterCollection resultParameters) {
		}

		/// <summary>
		/// Возвращает выражения колонок, используемых в текущем объекте.
		/// </summary>
		/// <returns>Выражения колонок.</returns>
		public QueryColumnExpressionCollection GetQueryColumnExpressions() {
			// A new collection is built on each call, so callers may change the result without
			// affecting the function.
			var columnExpressions = new QueryColumnExpressionCollection();
			AddQueryColumnExpressions(columnExpressions);
			return columnExpressions;
		}

		/// <summary>
		/// Конвертирует текущий объект в выражение колонки.
		/// </summary>
		/// <returns>Выражение колонки.</returns>
		public QueryColumnExpression GetQueryColumnExpression() {
			// Each call wraps the function in a new column expression, and all of those share this
			// one function instance.
			return new QueryColumnExpression(this);
		}

		#endregion

	}

	#endregion

	#region Class: AggregationQueryFunction

	/// <summary>
	/// Класс, представляющий агрегирующую функцию операторов SQL SELECT.
	/// </summary>
	public class AggregationQueryFunction : QueryFunction {

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public AggregationQueryFunction() {
		}

		/// <summary>
		/// Создает экземпляр класса с указанным типом агрегирующей функции и выражением.
		/// </summary>
		/// <param name="aggregationType">Тип агрегирующей функции.</param>
		/// <param name="expression">Выражение.</param>
		public AggregationQueryFunction(AggregationTypeStrict aggregationType, QueryColumnExpression expression) {
			// The expression may be null here. It is stored as given, without a null check or
			// copy.
			AggregationType = aggregationType;
			Expression = expression;
		}

		/// <summary>
		/// Создает экземпляр класса с указанным типом агрегирующей функции и выражением.
		/// </summary>
		/// <param name="aggregationType">Тип агрегирующей функции.</param>
		/// <param name="expression">Выражение.<remarks>Не может быть null.</remarks></param>
		/// <exception cref="T:System.ArgumentNullException">Выражение равно null.</exception> 
		public AggregationQueryFunction(AggregationTypeStrict aggregationType, IQueryColumnExpressionConvertible expression) {
			// This overload rejects null up front, unlike the QueryColumnExpression overload above
			// it.
			if (expression == null) {
				throw new ArgumentNullException("expression");
			}
			AggregationType = aggregationType;
			// Conversion happens once, at construction. Later changes to the convertible source do
			// not reach this function.
			Expression = expression.GetQueryColumnExpression();
		}

		/// <summary>
		/// Создает объект, копию указанного объекта.
		/// </summary>
		/// <param name="source">Объект-источник.</param>
		public AggregationQueryFunction(AggregationQueryFunction source) {
			// The evaluation type is copied as well, so a Distinct aggregate stays Distinct in its
			// clone.
			AggregationType = source.AggregationType;
			AggregationEvalType = source.AggregationEvalType;
			var expression = source.Expression;
			// A null expression stays null in the copy. Otherwise the copy gets its own new
			// QueryColumnExpression.
			if (expression != null) {
				Expression = new QueryColumnExpression(expression);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает или задает тип агрегирующей функции.
		/// </summary>
		public AggregationTypeStrict AggregationType { get; set; }

		/// <summary>
		/// Возвращает или задает способ расчета агрегирующей функции: COUNT(*) или COUNT(DISTINCT).
		/// </summary>
		public AggregationEvalType AggregationEvalType { get; set; }

		/// <summary>
		/// Возвращает или задает выражение функции.
		/// </summary>
		public QueryColumnExpression Expression { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Добавляет в коллекцию указанные выражения колонки, используемые в текущем объекте.
		/// </summary>
		/// <param name="collection">Коллекция выражений колонок.</param>
		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			// Adds the expression even when it is null. Callers that walk the result should be
			// ready for a null item.
			collection.Add(Expression);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		///  Добавляет в заданный экземпляр класса StringBuilder конструкцию SQL-выражения с учетом специфики
		/// диалекта SQL-выражений текущей СУБД.
		/// </summary>
		/// <param name="sb">Строка, в которую добавляется SQL-выражение.</param>
		/// <param name="dbEngine">СУБД, диалект оператора SQL которой используется при построении выражения.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			// The SQL text comes from the engine, which sees the concrete function type. This
			// class holds data only and has no dialect logic.
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		/// <summary>
		/// Добавляет в коллекцию <paramref name="resultParameters"/> параметры, используемые в текущем объекте.
		/// </summary>
		/// <param name="resultParameters">Коллекция параметров.</param>
		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			// Parameters are gathered only from the single expression.
			QueryParameterUtilities.AddUsingParameters(Expression, resultParameters);
		}

		/// <summary>
		/// Создает копию текущего объекта.
		/// </summary>
		/// <returns>Возвращает копию текущего объекта.</returns>
		public override object Clone() {
			return new AggregationQueryFunction(this);
		}

		/// <summary>
		/// Устанавливает способ расчета COUNT(*) для агрегирующей функции.
		/// </summary>
		/// <returns>Возвращает текущий объект.</returns>
		public AggregationQueryFunction All() {
			// Mutates this instance and returns it for chaining. Cloning first keeps the original
			// aggregate unchanged.
			AggregationEvalType = AggregationEvalType.All;
			return this;
		}

		/// <summary>
		/// Устанавливает способ расчета COUNT(DISTINCT) для агрегирующей функции.
		/// </summary>
		/// <returns>Возвращает текущий объект.</returns>
		public AggregationQueryFunction Distinct() {
			// A later call to All or Distinct overwrites this one. Only the last call counts.
			AggregationEvalType = AggregationEvalType.Distinct;
			return this;
		}

		#endregion
	}

	#endregion
	#region Class: IsNullQueryFunction

	/// <summary>
	/// Класс, представляющий функцию ISNULL в операторах SQL SELECT.
	/// </summary>
	public class IsNullQueryFunction : QueryFunction {

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public IsNullQueryFunction() {
		}

		/// <summary>
		/// Создает экземпляр класса с указанными выражением для проверки и выражением для замены.
		/// </summary>
		/// <param name="checkExpression">Выражение для проверки.</param>
		/// <param name="replacementExpression">Выражение для замены.</param>
		public IsNullQueryFunction(QueryColumnExpression checkExpression, QueryColumnExpression replacementExpression) {
			// Both expressions are stored as given. Either may be null, and neither is copied.
			CheckExpression = checkExpression;
			ReplacementExpression = replacementExpression;
		}

		/// <summary>
		/// Создает экземпляр класса с указанными выражением для проверки и выражением для замены.
		/// </summary>
		/// <param name="checkExpression">Выражение для проверки. <remarks>Не может быть null.</remarks></param>
		/// <param name="replacementExpression">Выражение для замены. <remarks>Не может быть null.</remarks></param>
		/// <exception cref="T:System.ArgumentNullException">Один из параметров равен null.</exception> 
		public IsNullQueryFunction(IQueryColumnExpressionConvertible checkExpression, 
				IQueryColumnExpressionConvertible replacementExpression) {
			// Both arguments are checked before either is converted, so a failure leaves the
			// properties unset.
			if (checkExpression == null) {
				throw new ArgumentNullException("checkExpression");
			}
			if (replacementExpression == null) {
				throw new ArgumentNullException("replacementExpression");
			}
			CheckExpression = checkExpression.GetQueryColumnExpression();
			ReplacementExpression = replacementExpression.GetQueryColumnExpression();
		}

		/// <summary>
		/// Создает объект, копию указанного объекта.
		/// </summary>
		/// <param name="source">Объект-источник.</param>
		public IsNullQueryFunction(IsNullQueryFunction source) {
			// Each side is copied separately. A null side stays null and the other is still
			// deep-copied.
			var checkExpression = source.CheckExpression;
			if (checkExpression != null) {
				CheckExpression = new QueryColumnExpression(checkExpression);
			}
			var replacementExpression = source.ReplacementExpression;
			if (replacementExpression != null) {
				ReplacementExpression = new QueryColumnExpression(replacementExpression);
			}
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает или задает выражение для проверки.
		/// </summary>
		public QueryColumnExpression CheckExpression { get; set; }

		/// <summary>
		/// Возвращает или задает выражение для замены.
		/// </summary>
		public QueryColumnExpression ReplacementExpression { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Добавляет в коллекцию указанные выражения колонки, используемые в текущем объекте.
		/// </summary>
		/// <param name="collection">Коллекция выражений колонок.</param>
		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			// The check expression is added first and the replacement second, and null entries are
			// added as they are.
			collection.Add(CheckExpression);
			collection.Add(ReplacementExpression);
		}

		#endregion
		#region Methods: Public

		/// <summary>
		///  Добавляет в заданный экземпляр класса StringBuilder конструкцию SQL-выражения с учетом специфики
		/// диалекта SQL-выражений текущей СУБД.
		/// </summary>
		/// <param name="sb">Строка, в которую добавляется SQL-выражение.</param>
		/// <param name="dbEngine">СУБД, диалект оператора SQL которой используется при построении выражения.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		/// <summary>
		/// Добавляет в коллекцию <paramref name="resultParameters"/> параметры, используемые в текущем объекте.
		/// </summary>
		/// <param name="resultParameters">Коллекция параметров.</param>
		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			// Parameters are collected from the check expression first, then from the replacement,
			// matching the order of the expressions.
			QueryParameterUtilities.AddUsingParameters(CheckExpression, resultParameters);
			QueryParameterUtilities.AddUsingParameters(ReplacementExpression, resultParameters);
		}

		/// <summary>
		/// Создает копию текущего объекта.
		/// </summary>
		/// <returns>Возвращает копию текущего объекта.</returns>
		public override object Clone() {
			return new IsNullQueryFunction(this);
		}

		#endregion

	}

	#endregion

	#region Class: CreateGuidQueryFunction

	/// <summary>
	/// Класс, представляющий функцию создания уникального идентификатора GUID в операторах SQL SELECT.
	/// </summary>
	public class CreateGuidQueryFunction : QueryFunction {

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public CreateGuidQueryFunction() {
		}

		/// <summary>
		/// Создает объект, копию указанного объекта.
		/// </summary>
		/// <param name="source">Объект-источник.</param>
		public CreateGuidQueryFunction(CreateGuidQueryFunction source) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Добавляет в коллекцию указанные выражения колонки, используемые в текущем объекте.
		/// </summary>
		/// <param name="collection">Коллекция выражений колонок.</param>
		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		///  Добавляет в заданный экземпляр класса StringBuilder конструкцию SQL-выражения с учетом специфики
		/// диалекта SQL-выражений текущей СУБД.
		/// </summary>
		/// <param name="sb">Строка, в которую добавляется SQL-выражение.</param>
		/// <param name="dbEngine">СУБД, диалект оператора SQL которой используется при построении выражения.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			// Produces no column expressions or parameters. All of its text comes from the engine.
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		/// <summary>
		/// Создает копию текущего объекта.
		/// </summary>
		/// <returns>Возвращает копию текущего объекта.</returns>
		public override object Clone() {
			// Holds no state, so the copy is just a new instance.
			return new CreateGuidQueryFunction(this);
		}

		#endregion

	}

	#endregion

	#region Class: CurrentDateTimeQueryFunction

	/// <summary>
	/// Класс, представляющий функцию создания выражения, возвращающего текущую дату и время, на СУБД.
	/// </summary>
	public class CurrentDateTimeQueryFunction : QueryFunction {

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public CurrentDateTimeQueryFunction() {
		}

		/// <summary>
		/// Создает объект, копию указанного объекта.
		/// </summary>
		/// <param name="source">Объект-источник.</param>
		public CurrentDateTimeQueryFunction(CurrentDateTimeQueryFunction source) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Добавляет в коллекцию указанные выражения колонки, используемые в текущем объекте.
		/// </summary>
		/// <param name="collection">Коллекция выражений колонок.</param>
		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		///  Добавляет в заданный экземпляр класса StringBuilder конструкцию SQL-выражения с учетом специфики
		/// диалекта SQL-выражений текущей СУБД.
		/// </summary>
		/// <param name="sb">Строка, в которую добавляется SQL-выражение.</param>
		/// <param name="dbEngine">СУБД, диалект оператора SQL которой используется при построении выражения.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			// The date and time are worked out by the database when the query runs, not on the
			// client when the query is built.
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		/// <summary>
		/// Создает копию текущего объекта.
		/// </summary>
		/// <returns>Возвращает копию текущего объекта.</returns>
		public override object Clone() {
			// Holds no state, so the copy is just a new instance.
			return new CurrentDateTimeQueryFunction(this);
		}

		#endregion

	}

	#endregion
}
