/*
 * Wraps a single inner column expression as a window function. The SQL text comes from the
 * DBEngine given to BuildSqlText, the inner expression is the only child expression reported to
 * the base class, and its parameters are the only ones added to a query's parameter list.
 */
namespace Norlelia.Core.DB
{
	using System.Text;

	#region Class: WindowQueryFunction

	/// <summary>
	/// Window function: its inner (aggregation) function taken over all rows of the result,
	/// "inner OVER ()".
	/// </summary>
	public class WindowQueryFunction : QueryFunction
	{

		#region Constructors: Public

		public WindowQueryFunction(QueryColumnExpression innerExpression) {
			InnerExpression = innerExpression;
		}

		public WindowQueryFunction(WindowQueryFunction source) {
			// Builds a new QueryColumnExpression from the source's inner expression instead of
			// sharing the same object.
			InnerExpression = new QueryColumnExpression(source.InnerExpression);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Expression of the inner function.
		/// </summary>
		public QueryColumnExpression InnerExpression { get; set; }

		#endregion

		#region Methods: Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			collection.Add(InnerExpression);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			QueryParameterUtilities.AddUsingParameters(InnerExpression, resultParameters);
		}

		public override object Clone() {
			return new WindowQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
