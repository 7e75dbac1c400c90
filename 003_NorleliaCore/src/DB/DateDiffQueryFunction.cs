/*
 * Represents the difference between two date expressions in a chosen interval as a query function,
 * and the database engine writes the SQL from this instance. Start and end expressions are handled
 * as a pair throughout: both are reported as column expressions, both contribute parameters, and
 * both are copied into new objects by the copy constructor.
 */
namespace Norlelia.Core.DB
{
	using System.Text;
	using Common;

	public class DateDiffQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public DateDiffQueryFunction() { }

		/// <summary>
		/// Neither expression is null-checked in this overload.
		/// </summary>
		public DateDiffQueryFunction(DateDiffQueryFunctionInterval interval, QueryColumnExpression startDateExpression,
				QueryColumnExpression endDateExpression) {
			Interval = interval;
			StartDateExpression = startDateExpression;
			EndDateExpression = endDateExpression;
		}

		/// <summary>
		/// Each argument is checked separately and raises ArgumentNullOrEmptyException when null,
		/// before either one is converted.
		/// </summary>
		public DateDiffQueryFunction(DateDiffQueryFunctionInterval interval, IQueryColumnExpressionConvertible startDateExpression,
				IQueryColumnExpressionConvertible endDateExpression) {
			if (startDateExpression == null) {
				throw new ArgumentNullOrEmptyException("startExpression");
			}
			if (endDateExpression == null) {
				throw new ArgumentNullOrEmptyException("endExpression");
			}
			Interval = interval;
			StartDateExpression = startDateExpression.GetQueryColumnExpression();
			EndDateExpression = endDateExpression.GetQueryColumnExpression();
		}

		/// <summary>
		/// Each side is copied only when present, so a null start or end stays null in the clone.
		/// </summary>
		public DateDiffQueryFunction(DateDiffQueryFunction source) {
			Interval = source.Interval;
			if (source.StartDateExpression != null) {
				StartDateExpression = new QueryColumnExpression(source.StartDateExpression);
			}
			if (source.EndDateExpression != null) {
				EndDateExpression = new QueryColumnExpression(source.EndDateExpression);
			}
		}
		#endregion

		#region Properties: Public

		public QueryColumnExpression StartDateExpression {
			get; set;
		}

		public QueryColumnExpression EndDateExpression {
			get; set;
		}

		public DateDiffQueryFunctionInterval Interval {
			get; set;
		}

		#endregion

		#region Methods: Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			// Start is reported before end.
			collection.Add(StartDateExpression);
			collection.Add(EndDateExpression);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			// Parameters are gathered from the start expression first, then from the end
			// expression.
			QueryParameterUtilities.AddUsingParameters(StartDateExpression, resultParameters);
			QueryParameterUtilities.AddUsingParameters(EndDateExpression, resultParameters);
		}

		public override object Clone() {
			return new DateDiffQueryFunction(this);
		}

		#endregion

	}

}
