/*
 * Represents a data-length query function over a single column expression, and the database engine
 * writes the SQL from this instance. The copy constructor gives the clone a new expression object
 * built from the source's expression, and parameters are collected from that one expression.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;

	public class DataLengthQueryFunction: QueryFunction
	{

		#region Constructors: Public

		public DataLengthQueryFunction() { }

		/// <summary>
		/// No null check here, so Expression may be left null.
		/// </summary>
		public DataLengthQueryFunction(QueryColumnExpression expression) {
			Expression = expression;
		}

		/// <summary>
		/// A null argument is rejected before it is converted with GetQueryColumnExpression.
		/// </summary>
		public DataLengthQueryFunction(IQueryColumnExpressionConvertible columnNameExpression) {
			if (columnNameExpression == null) {
				throw new ArgumentNullException("columnExpression");
			}
			Expression = columnNameExpression.GetQueryColumnExpression();
		}

		/// <summary>
		/// When the source has no expression, the clone's Expression stays null as well.
		/// </summary>
		public DataLengthQueryFunction(DataLengthQueryFunction source) {
			var expression = source.Expression;
			if (expression != null) {
				Expression = new QueryColumnExpression(expression);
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
			return new DataLengthQueryFunction(this);
		}

		#endregion

	}

}
