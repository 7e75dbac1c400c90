/*
 * Represents extraction of an interval part from a date expression as a query function, with
 * optional UTC offset settings, and the database engine writes the SQL from this instance. Only
 * the copy constructor carries UseUtcOffset and UtcOffset over. The other constructors leave them
 * at false and null until a caller sets them.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class DatePartQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public DatePartQueryFunction() { }

		/// <summary>
		/// Stores the expression without a null check.
		/// </summary>
		public DatePartQueryFunction(DatePartQueryFunctionInterval interval, QueryColumnExpression expression) {
			Interval = interval;
			Expression = expression;
		}

		/// <summary>
		/// A null argument is rejected before GetQueryColumnExpression is called.
		/// </summary>
		public DatePartQueryFunction(DatePartQueryFunctionInterval interval, IQueryColumnExpressionConvertible expression) {
			if (expression == null) {
				throw new ArgumentNullException(nameof(expression));
			}
			Interval = interval;
			Expression = expression.GetQueryColumnExpression();
		}

		/// <summary>
		/// The offset settings are copied along with the interval, so a clone extracts the part
		/// under the same time zone settings as its source.
		/// </summary>
		public DatePartQueryFunction(DatePartQueryFunction source) {
			Interval = source.Interval;
			UseUtcOffset = source.UseUtcOffset;
			UtcOffset = source.UtcOffset;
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

		/// <summary>
		/// Bool value that indicates whether expression value should to be in UTC time zone.
		/// </summary>
		public bool UseUtcOffset {
			get; set;
		}

		/// <summary>
		/// UTC time zone offset in minutes.
		/// </summary>
		public int? UtcOffset {
			get; set;
		}

		#endregion

		#region Methods: Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			collection.Add(Expression);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			QueryParameterUtilities.AddUsingParameters(Expression, resultParameters);
		}
		
		public override object Clone() {
			return new DatePartQueryFunction(this);
		}

		#endregion

	}

}
