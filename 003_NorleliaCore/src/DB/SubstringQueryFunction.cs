/*
 * Represents a substring query function over a source expression, with start and length held as
 * column expressions, and the database engine writes the SQL from this instance. The integer
 * constructors wrap start and length in constant expressions. AddQueryColumnExpressions and
 * AddUsingParameters work only on the source expression.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class SubstringQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public SubstringQueryFunction() { }

		public SubstringQueryFunction(QueryColumnExpression expression, int start, int length)
		{
			if (expression == null) {
				throw new ArgumentNullException(nameof(expression));
			}
			Expression = expression;
			// Example: new SubstringQueryFunction(col, 2, 5) yields StartExpression Const(2) and
			// LengthExpression Const(5).
			StartExpression = Column.Const(start);
			LengthExpression = Column.Const(length);
		}

		public SubstringQueryFunction(IQueryColumnExpressionConvertible expression, int start, int length)
		{
			if (expression == null) {
				throw new ArgumentNullException(nameof(expression));
			}
			Expression = expression.GetQueryColumnExpression();
			StartExpression = Column.Const(start);
			LengthExpression = Column.Const(length);
		}

		/// <summary>
		/// The source expression is copied into a new object only when present.
		/// </summary>
		public SubstringQueryFunction(SubstringQueryFunction source) {
			if (source.Expression != null) {
				Expression = new QueryColumnExpression(source.Expression);
			}
			// Start and length are assigned by reference, so the clone and the source share these
			// two expression objects.
			StartExpression = source.StartExpression;
			LengthExpression = source.LengthExpression;
		}

		#endregion

		#region Properties: Public

		public QueryColumnExpression Expression {
			get; set;
		}

		public QueryColumnExpression StartExpression {
			get; set;
		}

		public QueryColumnExpression LengthExpression {
			get; set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Only the source expression is reported, not the start or length expressions.
		/// </summary>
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
			return new SubstringQueryFunction(this);
		}

		#endregion

	}

}
