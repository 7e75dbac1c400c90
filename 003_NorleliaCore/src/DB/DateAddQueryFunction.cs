/*
 * Adds an amount of interval units to a date expression as a query function, and the database
 * engine writes the SQL from this instance. The amount is either an integer, kept in _number and
 * mirrored as a constant in NumberExpression, or an expression supplied directly.
 * AddUsingParameters collects parameters from both the date and amount expressions.
 * AddQueryColumnExpressions reports only the date expression.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class DateAddQueryFunction: QueryFunction
	{

		#region Fields: Private
		
		/// <summary>
		/// Last integer set through Number, whose setter also keeps NumberExpression holding its
		/// constant form.
		/// </summary>
		private int _number;
		
		#endregion

		#region Constructors: Public

		public DateAddQueryFunction() { }

		/// <summary>
		/// Setting Number here also builds the constant NumberExpression, since NumberExpression is
		/// still null at this point.
		/// </summary>
		public DateAddQueryFunction(DatePartQueryFunctionInterval interval, int number,
				QueryColumnExpression expression) {
					Interval = interval;
					Number = number;
					Expression = expression;
				}

		/// <summary>
		/// The amount arrives as an expression, so Number keeps its default 0 and is not tied to
		/// NumberExpression.
		/// </summary>
		public DateAddQueryFunction(DatePartQueryFunctionInterval interval, IQueryColumnExpressionConvertible numberExpression,
				IQueryColumnExpressionConvertible expression) {
					Interval = interval;
					NumberExpression = numberExpression.GetQueryColumnExpression();
					Expression = expression.GetQueryColumnExpression();
				}

		public DateAddQueryFunction(DatePartQueryFunctionInterval interval, int number,
				IQueryColumnExpressionConvertible expression) {
					if (expression == null) {
						throw new ArgumentNullException(nameof(expression));
					}
					Interval = interval;
					Number = number;
					Expression = expression.GetQueryColumnExpression();
				}

		/// <summary>
		/// Number is assigned before NumberExpression. Example: for a source built from an
		/// expression amount, Number is 0, so the setter finds NumberExpression null and creates
		/// Const(0), which the next step replaces with a copy of the source's amount expression.
		/// </summary>
		public DateAddQueryFunction(DateAddQueryFunction source) {
			Interval = source.Interval;
			Number = source.Number;
			if (source.NumberExpression != null) {
				NumberExpression = new QueryColumnExpression(source.NumberExpression);
			}
			if (source.Expression != null) {
				Expression = new QueryColumnExpression(source.Expression);
			}
		}
		#endregion

		#region Properties: Public

		public QueryColumnExpression Expression {
			get; set;
		}

		public DatePartQueryFunctionInterval Interval {
			get; set;
		}

		[Obsolete]
		public int Number {
			get {
				return _number;
			}
			// The constant is rebuilt when the value changes or when NumberExpression is not set yet.
			set {
				// Example: after NumberExpression is replaced by another expression, setting
				// Number to its current value leaves that expression in place, because neither
				// condition holds.
				if (_number != value || NumberExpression == null) {
					_number = value;
					NumberExpression = Column.Const(value);
				}
			}
		}

		public QueryColumnExpression NumberExpression {
			get; set;
		}

		#endregion

		#region Methods : Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			collection.Add(Expression);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		/// <summary>
		/// Date expression parameters are added first, then those of the amount expression.
		/// </summary>
		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			QueryParameterUtilities.AddUsingParameters(Expression, resultParameters);
			QueryParameterUtilities.AddUsingParameters(NumberExpression, resultParameters);
		}

		public override object Clone() {
			return new DateAddQueryFunction(this);
		}

		#endregion

	}

}
