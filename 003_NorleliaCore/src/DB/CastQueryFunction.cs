/*
 * Wraps one column expression and a target data value type as a query function, and the database
 * engine passed to BuildSqlText writes its SQL. Clone goes through the copy constructor, which
 * builds a new expression object from the source's expression and keeps the same cast type.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class CastQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public CastQueryFunction() { }

		/// <summary>
		/// The expression is stored without a null check, so this overload can leave Expression
		/// null.
		/// </summary>
		public CastQueryFunction(QueryColumnExpression expression, DBDataValueType castType) {
			Expression = expression;
			CastType = castType;
		}

		/// <summary>
		/// A null argument is rejected before GetQueryColumnExpression is called on it.
		/// </summary>
		public CastQueryFunction(IQueryColumnExpressionConvertible expression, DBDataValueType castType) {
			if (expression == null) {
				throw new ArgumentNullException(nameof(expression));
			}
			Expression = expression.GetQueryColumnExpression();
			CastType = castType;
		}

		public CastQueryFunction(CastQueryFunction source) {
			if (source.Expression != null) {
				Expression = new QueryColumnExpression(source.Expression);
			}
			CastType = source.CastType;
		}

		#endregion

		#region Properties: Public

		public QueryColumnExpression Expression {
			get; set;
		}

		public DBDataValueType CastType {
			get; set;
		}

		#endregion

		#region Methods: Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			collection.Add(Expression);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The engine receives this whole instance and reads Expression and CastType from it.
		/// </summary>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			QueryParameterUtilities.AddUsingParameters(Expression, resultParameters);
		}

		public override object Clone() {
			return new CastQueryFunction(this);
		}

		#endregion

	}

}
