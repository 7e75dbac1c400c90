namespace Norlelia.Core.DB
{
    using Norlelia.Common;
    using System;

    /// <summary>
    /// Содержит набор фабричных методов для создания выражений
    /// на основе функций запроса к базе данных.
    /// </summary>
    public static class Func
    {

        #region Methods : Public : Add Function Methods (Count)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции COUNT(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Count(string sourceColumnAlias) {
            // The single-alias form creates an unqualified column reference; when two joined
            // sources share the column name, use the overload that also takes sourceAlias.
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Count, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции COUNT(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Count(string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Count, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции COUNT(сolumnExpression).
        /// </summary>
        /// <param name="columnExpression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Count(QueryColumnExpression columnExpression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Count, columnExpression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции COUNT(сolumnExpression).
        /// </summary>
        /// <param name="expression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Count(IQueryColumnExpressionConvertible expression) {
            // The convertible overload hands the expression to AggregationQueryFunction without
            // converting it here, so conversion happens inside that constructor.
            return new AggregationQueryFunction(AggregationTypeStrict.Count, expression);
        }

        #endregion
        #region Methods : Public : Add Function Methods (Sum)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «SUM(<paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Sum(string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Sum, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции SUM(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Sum(string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Sum, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции SUM(сolumnExpression).
        /// </summary>
        /// <param name="columnExpression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Sum(QueryColumnExpression columnExpression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Sum, columnExpression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции SUM(сolumnExpression).
        /// </summary>
        /// <param name="expression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Sum(IQueryColumnExpressionConvertible expression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Sum, expression);
        }

        #endregion
        #region Methods : Public : Add Function Methods (Avg)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «AVG(<paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Avg(string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Avg, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции AVG(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Avg(string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Avg, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции AVG(сolumnExpression).
        /// </summary>
        /// <param name="columnExpression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Avg(QueryColumnExpression columnExpression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Avg, columnExpression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции AVG(сolumnExpression).
        /// </summary>
        /// <param name="expression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Avg(IQueryColumnExpressionConvertible expression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Avg, expression);
        }

        #endregion
        #region Methods : Public : Add Function Methods (Min)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «MIN(<paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Min(string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Min, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции MIN(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Min(string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Min, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции MIN(сolumnExpression).
        /// </summary>
        /// <param name="columnExpression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Min(QueryColumnExpression columnExpression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Min, columnExpression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции MIN(сolumnExpression).
        /// </summary>
        /// <param name="expression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Min(IQueryColumnExpressionConvertible expression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Min, expression);
        }

        #endregion
        #region Methods : Public : Add Function Methods (Max)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «MAX(<paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Max(string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Max, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции Max(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Max(string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new AggregationQueryFunction(AggregationTypeStrict.Max, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции Max(сolumnExpression).
        /// </summary>
        /// <param name="columnExpression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Max(QueryColumnExpression columnExpression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Max, columnExpression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции Max(сolumnExpression).
        /// </summary>
        /// <param name="expression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static AggregationQueryFunction Max(IQueryColumnExpressionConvertible expression) {
            return new AggregationQueryFunction(AggregationTypeStrict.Max, expression);
        }

        #endregion
        #region Methods : Public : Add Function Methods (IsNull)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции IsNull( <paramref name="checkExpression"/>, <paramref name="replacementValue"/> ).
        /// </summary>
        /// <param name="checkExpression">Данные из этого выражения будут возвращены в выборке
        /// если данные не будут равны NULL.</param>
        /// <param name="replacementValue">Выражение, которое вернет данные в выборке
        /// если <paramref name="checkExpression"/> вернет NULL</param>
        /// <returns>Результирующий объект.</returns>
        public static IsNullQueryFunction IsNull(QueryColumnExpression checkExpression, QueryColumnExpression replacementValue) {
            // Argument order matters: the first expression is returned when it is not NULL, the
            // second only as the replacement.
            return new IsNullQueryFunction(checkExpression, replacementValue);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции IsNull( <paramref name="checkExpression"/>, <paramref name="replacementValue"/> ).
        /// </summary>
        /// <param name="checkExpression">Данные из этого выражения будут возвращены в выборке
        /// если данные не будут равны NULL.</param>
        /// <param name="replacementValue">Выражение, которое вернет данные в выборке
        /// если <paramref name="checkExpression"/> вернет NULL</param>
        /// <returns>Результирующий объект.</returns>
        public static IsNullQueryFunction IsNull(IQueryColumnExpressionConvertible checkExpression,
            IQueryColumnExpressionConvertible replacementValue) {
            return new IsNullQueryFunction(checkExpression, replacementValue);
        }

        #endregion
        #region Methods : Public : Add Function Methods (Misc)

        /// <summary>
        /// Возвращает объект функции запроса, генерирующей SQL,
        /// возвращающий новый GUID.
        /// </summary>
        /// <returns>Результирующий объект.</returns>
        public static CreateGuidQueryFunction CreateGuid() {
            return new CreateGuidQueryFunction();
        }

        /// <summary>
        /// Возвращает объект функции запроса, генерирующей SQL,
        /// возвращающий текущую дату и время.
        /// </summary>
        /// <returns>Результирующий объект.</returns>
        public static CurrentDateTimeQueryFunction CurrentDateTime() {
            return new CurrentDateTimeQueryFunction();
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «<paramref name="expressions"/>».
        /// </summary>
        /// <param name="expressions">Выражения.</param>
        /// <returns>Результирующий объект.</returns>
        public static CoalesceQueryFunction Coalesce(QueryColumnExpressionCollection expressions) {
            return new CoalesceQueryFunction(expressions);
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «<paramref name="expressions"/>».
        /// </summary>
        /// <param name="expressions">Выражения.</param>
        /// <returns>Результирующий объект.</returns>
        public static CoalesceQueryFunction Coalesce(params QueryColumnExpression[] expressions) {
            // The params array is passed straight through; calling with no arguments yields an
            // empty array, not null, and any check for an empty list is left to
            // CoalesceQueryFunction.
            return new CoalesceQueryFunction(expressions);
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «<paramref name="expressions"/>».
        /// </summary>
        /// <param name="expressions">Выражения.</param>
        /// <returns>Результирующий объект.</returns>
        public static CoalesceQueryFunction Coalesce(params IQueryColumnExpressionConvertible[] expressions) {
            return new CoalesceQueryFunction(expressions);
        }

        #endregion
        #region Methods : Public : Add Function Methods (DatePart)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( <paramref name="interval"/>, <paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction DatePart(DatePartQueryFunctionInterval interval, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new DatePartQueryFunction(interval, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(<paramref name="interval"/>, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction DatePart(DatePartQueryFunctionInterval interval,
           string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DatePartQueryFunction(interval, expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(<paramref name="interval"/>, <paramref name="expression"/>)».
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction DatePart(DatePartQueryFunctionInterval interval, QueryColumnExpression expression) {
            return new DatePartQueryFunction(interval, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(<paramref name="interval"/>, <paramref name="expression"/>)».
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction DatePart(DatePartQueryFunctionInterval interval,
            IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(interval, expression);
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «DATEPART( Day, SourceColumnAlias )».
        /// </summary>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующее выражение.</returns>
        public static DatePartQueryFunction Day(string sourceColumnAlias) {
            // Delegates to DatePart so the alias-to-column construction lives in one place; the
            // expression overloads below build the function directly instead.
            return Func.DatePart(DatePartQueryFunctionInterval.Day, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Day, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/> )».
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Day(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Day, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART( Day, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Day(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Day, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Day, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Day(IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Day, expression);
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «DATEPART( Week, SourceColumnAlias )».
        /// </summary>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующее выражение.</returns>
        public static DatePartQueryFunction Week(string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Week, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Week, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/> )».
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Week(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Week, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART( Week, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Week(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Week, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Week, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Week(IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Week, expression);
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «DATEPART( Month, SourceColumnAlias )».
        /// </summary>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующее выражение.</returns>
        public static DatePartQueryFunction Month(string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Month, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Month, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/> )».
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Month(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Month, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART( Month, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Month(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Month, expression);
        }

        /// <summary>
        /// Возвращает выражение, возвращающее результат вычисления
        /// функции «DATEPART( Year, SourceColumnAlias )».
        /// </summary>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующее выражение.</returns>
        public static DatePartQueryFunction Year(string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Year, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Year, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/> )».
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Year(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Year, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART(Hour, <paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Hour(string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Hour, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(Hour, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Hour(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Hour, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART( Hour, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Hour(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Hour, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( Hour, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Hour(IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Hour, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART(HourMinute, <paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction HourMinute(string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.HourMinute, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(HourMinute, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction HourMinute(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.HourMinute, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// функции «DATEPART( HourMinute, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction HourMinute(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.HourMinute, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART( HourMinute, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction HourMinute(IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.HourMinute, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(WEEKDAY, <paramref name="sourceColumnAlias">.
        /// </param>)».
        /// Возвращение порядкового номера дня недели <paramref name="sourceColumnAlias"/> 
        /// </summary>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Weekday(string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Weekday, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции "DATEPART(WEEKDAY, <paramref name="sourceAlias">.
        /// </param> . <paramref name="sourceColumnAlias"/>)".
        /// Возвращение порядкового номера дня недели <paramref name="sourceColumnAlias"/> 
        /// </summary>
        /// <param name="sourceAlias">Источник.</param>
        /// <param name="sourceColumnAlias">Колонка-источник.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Weekday(string sourceAlias, string sourceColumnAlias) {
            return Func.DatePart(DatePartQueryFunctionInterval.Weekday, sourceAlias, sourceColumnAlias);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее порядковый номер месяца
        /// функции «DATEPART( Month, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Month(IQueryColumnExpressionConvertible expression) {
            // This Month overload sits apart from the other Month overloads but behaves the same
            // as the QueryColumnExpression version.
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Month, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее порядковый номер года
        /// функции «DATEPART( Year, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Year(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Year, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее порядковый номер года
        /// функции «DATEPART( Year, <paramref name="expression"/> )».
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Year(IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Year, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(WEEKDAY, <paramref name="expression">.
        /// </param> )».
        /// Возвращение порядкового номера дня недели <paramref name="expression"/> 
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Weekday(QueryColumnExpression expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Weekday, expression);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «DATEPART(WEEKDAY, <paramref name="expression">.
        /// </param> )».
        /// Возвращение порядкового номера дня недели <paramref name="expression"/> 
        /// </summary>
        /// <param name="expression">Выражение.</param>
        /// <returns>Результирующий объект.</returns>
        public static DatePartQueryFunction Weekday(IQueryColumnExpressionConvertible expression) {
            return new DatePartQueryFunction(DatePartQueryFunctionInterval.Weekday, expression);
        }
        #endregion
        #region Methods : Public : Add Function Methods (Upper)

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции «UPPER(<paramref name="sourceColumnAlias"/>)».
        /// </summary>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static UpperQueryFunction Upper(string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new UpperQueryFunction(expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции Upper(sourceColumnAlias).
        /// </summary>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static UpperQueryFunction Upper(string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new UpperQueryFunction(expr);
        }

        /// <summary>
        /// Возвращает выражения, возвращающее результат вычисления
        /// аггрегирующей функции Upper(expression).
        /// </summary>
        /// <param name="expression">Выражение для функции запроса.</param>
        /// <returns>Результирующий объект.</returns>
        public static UpperQueryFunction Upper(QueryColumnExpression expression) {
            return new UpperQueryFunction(expression);
        }
        #endregion
        #region Methods : Public : DATEADD
        /// <summary>
        /// Добавляет указанный интервал к указанному источнику колонки.
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="number">Число, на которое увеличивается дата.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static DateAddQueryFunction DateAdd(DatePartQueryFunctionInterval interval, int number,
            string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new DateAddQueryFunction(interval, number, expr);
        }

        /// <summary>
        /// Добавляет указанный интервал к указанному источнику колонки.
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="number">Число, на которое увеличивается дата.</param>
        /// <param name="sourceAlias">Источник колонки.</param>
        /// <param name="sourceColumnAlias">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static DateAddQueryFunction DateAdd(DatePartQueryFunctionInterval interval, int number,
            string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(interval, number, expr);
        }


        /// <summary>
        /// Добавляет указанный интервал к указанному источнику колонки.
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="number">Число, на которое увеличивается дата.</param>
        /// <param name="expression">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static DateAddQueryFunction DateAdd(DatePartQueryFunctionInterval interval, int number,
            QueryColumnExpression expression) {
            return new DateAddQueryFunction(interval, number, expression);
        }

        /// <summary>
        /// Добавляет указанный интервал к указанному источнику колонки.
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="number">Число, на которое увеличивается дата.</param>
        /// <param name="expression">Источник колонки.</param>
        /// <returns>Результирующий объект.</returns>
        public static DateAddQueryFunction DateAdd(DatePartQueryFunctionInterval interval, int number,
            IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(interval, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddDay(int number, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            // The Spanish-documented helpers fix the interval and only forward number, so a
            // negative number moves the date backwards by the same rule as DateAdd.
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Day, number, expr);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceAlias">Fuente</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddDay(int number, string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Day, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddDay(int number, QueryColumnExpression expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Day, number, expression);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddDay(int number, IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Day, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="numberExpression">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddDay(IQueryColumnExpressionConvertible numberExpression,
            IQueryColumnExpressionConvertible expression) {
            // This overload takes the amount as an expression rather than an int, so the shift can
            // come from another column; only Day and Year offer this form.
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Day, numberExpression, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeekday(int number, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            // Uses the Weekday interval, which is a different enum member from Day; how it differs
            // when added is decided by DateAddQueryFunction.
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Weekday, number, expr);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceAlias">Fuente</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeekday(int number, string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Weekday, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeekday(int number, QueryColumnExpression expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Weekday, number, expression);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeekday(int number, IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Weekday, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeek(int number, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Week, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceAlias">Fuente</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeek(int number, string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Week, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeek(int number, QueryColumnExpression expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Week, number, expression);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddWeek(int number, IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Week, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddMonth(int number, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Month, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceAlias">Fuente</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddMonth(int number, string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Month, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddMonth(int number, QueryColumnExpression expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Month, number, expression);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddMonth(int number, IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Month, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddYear(int number, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Year, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceAlias">Fuente</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddYear(int number, string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Year, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddYear(int number, QueryColumnExpression expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Year, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="numberExpression">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddYear(IQueryColumnExpressionConvertible numberExpression,
            IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Year, numberExpression, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddYear(int number, IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Year, number, expression);
        }

        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddHour(int number, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Hour, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="sourceAlias">Fuente</param>
        /// <param name="sourceColumnAlias">Columna de origen</param>
        public static DateAddQueryFunction DateAddHour(int number, string sourceAlias, string sourceColumnAlias) {
            QueryColumnExpression expr = new QueryColumnExpression(sourceAlias, sourceColumnAlias);
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Hour, number, expr);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddHour(int number, QueryColumnExpression expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Hour, number, expression);
        }


        /// <summary>
        /// Añade un intervalo dado a la fecha del columnAlias dado
        /// </summary>
        /// <param name="number">Valor de la fecha a añadir</param>
        /// <param name="expression">Columna de origen</param>
        public static DateAddQueryFunction DateAddHour(int number, IQueryColumnExpressionConvertible expression) {
            return new DateAddQueryFunction(DatePartQueryFunctionInterval.Hour, number, expression);
        }
        #endregion

        /// <summary>
        ///	Returns the difference between the start and end dates.
        /// </summary>
        /// <param name="interval">The interval to calculate.</param>
        /// <param name="startDateExpression">Expression that specifies a start date. To get more info see <see cref="ExpressionProvider"/></param>
        /// <param name="endDateExpression">Expression that specifies an end date. To get more info see <see cref="ExpressionProvider"/></param>
        public static DateDiffQueryFunction DateDiff(DateDiffQueryFunctionInterval interval,
            QueryColumnExpression startDateExpression, QueryColumnExpression endDateExpression) {
            return new DateDiffQueryFunction(interval, startDateExpression, endDateExpression);
        }

        /// <summary>
        /// Возвращает виртуальный столбец, который возвращает разницу между датами начала и окончания.
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="startDateExpression">Выражение, которое определяет дату начала. Чтобы получить более подробную информацию, посмотрите <see cref="T:Norlelia.Core.ExpressionProvider"/></param>
        /// <param name="endDateExpression">Выражение, которое определяет дату окончания. Чтобы получить более подробную информацию, посмотрите <see cref="T:Norlelia.Core.ExpressionProvider"/></param>
        public static DateDiffQueryFunction DateDiff(DateDiffQueryFunctionInterval interval,
            IQueryColumnExpressionConvertible startDateExpression, IQueryColumnExpressionConvertible endDateExpression) {
            return new DateDiffQueryFunction(interval, startDateExpression, endDateExpression);
        }

        /// <summary>
        /// Возвращает разницу между датами начала и окончания.
        /// </summary>
        /// <param name="interval">Вычисляемый интервал.</param>
        /// <param name="startDateSourceColumnAlias">Алиас колонки, которая определяет дату начала.</param>
        /// <param name="endDateSourceColumnAlias">Алиас колонки, которая определяет дату окончания.</param>
        public static DateDiffQueryFunction DateDiff(DateDiffQueryFunctionInterval interval,
            string startDateSourceColumnAlias, string endDateSourceColumnAlias) {
            // Both aliases go through the single-argument QueryColumnExpression constructor, so
            // neither is qualified by a source alias; for columns from a joined source use the
            // expression overloads instead.
            return new DateDiffQueryFunction(interval, new QueryColumnExpression(startDateSourceColumnAlias),
                new QueryColumnExpression(endDateSourceColumnAlias));
        }

        /// <summary>
        /// Возвращает веррутальный столбец, который возвращает длину указанной колонки.
        /// </summary>
        /// <param name="columnName">Имя колонки, длину которой нужно посчитать.</param>
        public static DataLengthQueryFunction DataLength(string columnName) {
            // Unlike Count or Sum, this goes through Column.SourceColumn rather than constructing
            // QueryColumnExpression directly, so the column is resolved however
            // Column.SourceColumn resolves a bare name.
            return new DataLengthQueryFunction(Column.SourceColumn(columnName));
        }

        /// <summary>
        /// Возвращает возвращает длину указанной колонки.
        /// </summary>
        /// <param name="columnName">Имя колонки, длину которой нужно посчитать.</param>
        /// <returns>Результирующий объект.</returns>
        public static LengthQueryFunction Len(string columnName) {
            // Same construction path as DataLength; only the function type differs, so the two
            // must not be swapped when a byte length versus a character length matters.
            return new LengthQueryFunction(Column.SourceColumn(columnName));
        }

        /// <summary>
        /// Возвращает выражение, приводящее значение указанной колонки к указанному типу данных.
        /// </summary>
        /// <param name="sourceColumnAlias">Алиас колонки, значение которой нужно привести.</param>
        /// <param name="dataValueType">Тип данных.</param>
        /// <returns>Результирующий объект.</returns>
        public static CastQueryFunction Cast(string sourceColumnAlias, DBDataValueType dataValueType) {
            return new CastQueryFunction(new QueryColumnExpression(sourceColumnAlias), dataValueType);
        }

        /// <summary>
        /// Returns an expression that converts the value of the specified column to the specified data type.
        /// </summary>
        /// <param name="sourceAlias">Source column alias.</param>
        /// <param name="sourceColumnAlias">Source column alias.</param>
        /// <param name="dataValueType">Тип данных.</param>
        /// <returns>Результирующий объект.</returns>
        public static CastQueryFunction Cast(string sourceAlias, string sourceColumnAlias, DBDataValueType dataValueType) {
            return new CastQueryFunction(new QueryColumnExpression(sourceAlias, sourceColumnAlias), dataValueType);
        }

        /// <summary>
        /// Возвращает выражение, приводящее значение указанного выражения к указанному типу данных.
        /// </summary>
        /// <param name="expression">Выражение, значение которого нужно привести.</param>
        /// <param name="dataValueType">Тип данных.</param>
        /// <returns>Результирующий объект.</returns>
        public static CastQueryFunction Cast(QueryColumnExpression expression, DBDataValueType dataValueType) {
            return new CastQueryFunction(expression, dataValueType);
        }

        /// <summary>
        /// Returns the result of the expression evaluation «Substring(expression, start, length)».
        /// </summary>
        /// <param name="sourceColumnAlias">Column alias.</param>
        /// <param name="start">Start position.</param>
        /// <param name="length">Length of result.</param>
        /// <returns>Объект результата.</returns>
        public static SubstringQueryFunction Substring(string sourceColumnAlias, int start, int length) {
            // The one-alias overload builds its column through Column.SourceColumn, while the
            // two-alias overload below calls the QueryColumnExpression constructor directly; keep
            // this difference in mind when changing either.
            return new SubstringQueryFunction(Column.SourceColumn(sourceColumnAlias), start, length);
        }

        /// <summary>
        /// Returns the result of the expression evaluation «Substring(expression, start, length)».
        /// </summary>
        /// <param name="sourceAlias">Source alias.</param>
        /// <param name="sourceColumnAlias">Source column alias.</param>
        /// <param name="start">Start position.</param>
        /// <param name="length">Length of result.</param>
        /// <returns>Объект результата.</returns>
        public static SubstringQueryFunction Substring(string sourceAlias, string sourceColumnAlias, int start, int length) {
            // start and length are passed through unchanged with no range check here, so a zero or
            // negative value reaches the generated SQL as given.
            return new SubstringQueryFunction(new QueryColumnExpression(sourceAlias, sourceColumnAlias), start, length);
        }

        /// <summary>
        /// Returns the result of the expression evaluation «Substring(expression, start, length)».
        /// </summary>
        /// <param name="expression">Source expression.</param>
        /// <param name="start">Start position.</param>
        /// <param name="length">Length of result.</param>
        /// <returns>Объект результата.</returns>
        public static SubstringQueryFunction Substring(QueryColumnExpression expression, int start, int length) {
            return new SubstringQueryFunction(expression, start, length);
        }

        #region Methods : Public : Add Function Methods (CustomFunction)

        /// <summary>
        /// Возвращает выражение, формирующее вызов пользовательской
        /// функции «<paramref name="functionName"/>( <paramref name="expressions"/> )».
        /// </summary>
        /// <param name="functionName">Имя функции.</param>
        /// <param name="expressions">Выражения.</param>
        /// <returns>Результирующий объект.</returns>
        public static CustomQueryFunction CustomFunction(string functionName, QueryColumnExpressionCollection expressions) {
            // functionName is passed through unchanged into the generated call, so it must be a
            // name the target database accepts.
            return new CustomQueryFunction(functionName, expressions);
        }

        /// <summary>
        /// Возвращает выражение, формирующее вызов пользовательской
        /// функции «<paramref name="functionName"/>( <paramref name="expressions"/> )».
        /// </summary>
        /// <param name="functionName">Имя функции.</param>
        /// <param name="expressions">Выражения.</param>
        /// <returns>Результирующий объект.</returns>
        public static CustomQueryFunction CustomFunction(string functionName, params QueryColumnExpression[] expressions) {
            return new CustomQueryFunction(functionName, expressions);
        }

        /// <summary>
        /// Возвращает выражение, формирующее вызов пользовательской
        /// функции «<paramref name="functionName"/>( <paramref name="expressions"/> )».
        /// </summary>
        /// <param name="functionName">Имя функции.</param>
        /// <param name="expressions">Выражения.</param>
        /// <returns>Результирующий объект.</returns>
        public static CustomQueryFunction CustomFunction(string functionName, params IQueryColumnExpressionConvertible[] expressions) {
            return new CustomQueryFunction(functionName, expressions);
        }

        #endregion

    }
}
