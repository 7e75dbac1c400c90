/*
 * Represents a call to a database function chosen by name, with a list of argument expressions,
 * and the database engine renders it from FunctionName and Expressions. Argument-taking
 * constructors first check, through ValidateUtilities, that the name and the argument list are
 * neither null nor empty. The collection overload stores the caller's collection itself. The array
 * overloads add elements to a lazily created collection. Parameters and reported column
 * expressions both come from the whole argument list.
 */
namespace Norlelia.Core.DB
{
	using System.Text;
	using Common;

	public class CustomQueryFunction : QueryFunction
	{

		#region Fields: Private

		private QueryColumnExpressionCollection _expressions;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Leaves FunctionName null and the argument list empty until the private setters are used
		/// by another constructor.
		/// </summary>
		public CustomQueryFunction() { }

		public CustomQueryFunction(string functionName, QueryColumnExpressionCollection expressions) {
			ValidateUtilities.CheckArgumentNullOrEmpty(functionName, nameof(functionName));
			ValidateUtilities.CheckArgumentNullOrEmpty(expressions, nameof(expressions));
			FunctionName = functionName;
			// The caller's collection instance is kept rather than copied, so later changes the
			// caller makes to it appear in this function's arguments.
			Expressions = expressions;
		}

		public CustomQueryFunction(string functionName, QueryColumnExpression[] expressions) {
			ValidateUtilities.CheckArgumentNullOrEmpty(functionName, nameof(functionName));
			ValidateUtilities.CheckArgumentNullOrEmpty(expressions, nameof(expressions));
			FunctionName = functionName;
			Expressions.AddExpressionsRange(expressions);
		}

		public CustomQueryFunction(string functionName, IQueryColumnExpressionConvertible[] expressions) {
			ValidateUtilities.CheckArgumentNullOrEmpty(functionName, nameof(functionName));
			ValidateUtilities.CheckArgumentNullOrEmpty(expressions, nameof(expressions));
			FunctionName = functionName;
			Expressions.AddExpressionsRange(expressions);
		}

		/// <summary>
		/// The clone gets its own collection holding copies of the source's arguments.
		/// </summary>
		public CustomQueryFunction(CustomQueryFunction source) {
			FunctionName = source.FunctionName;
			Expressions = new QueryColumnExpressionCollection(source.Expressions);
		}

		#endregion

		#region Properties: Public

		public QueryColumnExpressionCollection Expressions {
			// Creates an empty collection on first read, which the array constructors rely on
			// before calling AddExpressionsRange.
			get { return _expressions ?? (_expressions = new QueryColumnExpressionCollection()); }
			private set {
				_expressions = value;
			}
		}

		public string FunctionName {
			get; private set;
		}

		#endregion

		#region Methods: Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			// All arguments are appended at once, in their list order.
			collection.AddRange(Expressions);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			// The whole argument collection is passed in one call rather than element by element.
			QueryParameterUtilities.AddUsingParameters(Expressions, resultParameters);
		}

		public override object Clone() {
			return new CustomQueryFunction(this);
		}

		#endregion

	}

}
