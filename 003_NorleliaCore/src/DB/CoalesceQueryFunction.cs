/*
 * Holds an ordered list of argument expressions for a coalesce query function, and the database
 * engine builds its SQL from this instance. The argument collection is created lazily the first
 * time Expressions is read, so the constructors fill it by calling AddRange or AddExpressionsRange
 * through that getter. Constructors that take arguments refuse null or empty input. BuildSqlText
 * refuses an empty list, such as the one the parameterless constructor leaves.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;
	using Common;

	public class CoalesceQueryFunction : QueryFunction
	{

		#region Fields: Private

		/// <summary>
		/// Stays null until Expressions is first read or the copy constructor assigns it.
		/// </summary>
		private QueryColumnExpressionCollection _expressions;

		#endregion

		#region Constructors: Public

		public CoalesceQueryFunction() { }

		/// <summary>
		/// The clone gets a new collection instance built from the source's arguments, so adding or
		/// removing arguments on one leaves the other's list alone.
		/// </summary>
		public CoalesceQueryFunction(CoalesceQueryFunction source) {
			var expressions = source.Expressions;
			if (expressions != null) {
				Expressions = new QueryColumnExpressionCollection(expressions);
			}
		}
		public CoalesceQueryFunction(QueryColumnExpressionCollection expressions) {
			if (expressions == null) {
				throw new ArgumentNullException(nameof(expressions));
			}
			if (expressions.Count == 0) {
				throw new ArgumentEmptyException(nameof(expressions));
			}
			Expressions.AddRange(expressions);
		}

		public CoalesceQueryFunction(QueryColumnExpression[] expressions) {
			if (expressions == null) {
				throw new ArgumentNullException(nameof(expressions));
			}
			if (expressions.Length == 0) {
				throw new ArgumentEmptyException(nameof(expressions));
			}
			Expressions.AddExpressionsRange(expressions);
		}

		public CoalesceQueryFunction(IQueryColumnExpressionConvertible[] expressions) {
			if (expressions == null) {
				throw new ArgumentNullException(nameof(expressions));
			}
			if (expressions.Length == 0) {
				throw new ArgumentEmptyException(nameof(expressions));
			}
			Expressions.AddExpressionsRange(expressions);
		}
		#endregion

		#region Properties: Public

		public QueryColumnExpressionCollection Expressions {
			// The null-coalescing assignment creates and stores an empty collection on first
			// access, so the getter never returns null.
			get { return _expressions ?? (_expressions = new QueryColumnExpressionCollection()); }
			private set {
				_expressions = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Each argument is added to the caller's collection in list order.
		/// </summary>
		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			Expressions.ForEach(collection.Add);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Example: new CoalesceQueryFunction() followed directly by BuildSqlText throws
		/// InvalidObjectStateException here, because no argument was ever added.
		/// </summary>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			if (Expressions.Count == 0) {
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"Common.Exception.FunctionArgumentIsUndefined"), "expression"));
			}
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}
		public override object Clone() {
			return new CoalesceQueryFunction(this);
		}
		#endregion

	}

}
