/*
 * Represents a trim query function over a single column expression, and the database engine writes
 * the SQL from this instance. Cloning builds a new expression object from the source's, and
 * parameters come from that one expression.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class TrimQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public TrimQueryFunction() { }

		/// <summary>
		/// Stores the expression without a null check.
		/// </summary>
		public TrimQueryFunction(QueryColumnExpression expression) {
			Expression = expression;
		}

		/// <summary>
		/// A null argument throws before GetQueryColumnExpression is called.
		/// </summary>
		public TrimQueryFunction(IQueryColumnExpressionConvertible expression) {
			if (expression == null) {
				throw new ArgumentNullException(nameof(expression));
			}
			Expression = expression.GetQueryColumnExpression();
		}

		/// <summary>
		/// A source without an expression yields a clone whose Expression is also null.
		/// </summary>
		public TrimQueryFunction(TrimQueryFunction source) {
			if (source.Expression != null) {
				Expression = new QueryColumnExpression(source.Expression);
			}
		}
		#endregion

		#region Properties: Public

		public QueryColumnExpression Expression {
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
			return new TrimQueryFunction(this);
		}

		#endregion

	}

}
