/*
 * Represents an upper-case query function over a single column expression, and the database engine
 * writes the SQL from this instance. Cloning builds a new expression object from the source's, and
 * parameters come from that one expression.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class UpperQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public UpperQueryFunction() { }

		/// <summary>
		/// No null check here, so Expression may end up null.
		/// </summary>
		public UpperQueryFunction(QueryColumnExpression expression) {
			Expression = expression;
		}

		/// <summary>
		/// A null argument is rejected before it is converted.
		/// </summary>
		public UpperQueryFunction(IQueryColumnExpressionConvertible expression) {
			if (expression == null) {
				throw new ArgumentNullException(nameof(expression));
			}
			Expression = expression.GetQueryColumnExpression();
		}

		/// <summary>
		/// A clone of a source without an expression also has a null Expression.
		/// </summary>
		public UpperQueryFunction(UpperQueryFunction source) {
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
			return new UpperQueryFunction(this);
		}

		#endregion

	}

}
