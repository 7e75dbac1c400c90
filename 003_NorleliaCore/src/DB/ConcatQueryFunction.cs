/*
 * Represents a concatenation of several column expressions as a query function, and the database
 * engine writes the SQL from this instance. Arguments live in a lazily created collection. The
 * public constructor fills it from a non-empty collection, and the copy constructor gives the
 * clone its own collection. BuildSqlText refuses an empty list, and AddUsingParameters visits
 * every argument.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Text;
	using Common;

	public class ConcatQueryFunction : QueryFunction
	{

		#region Fields: Private

		private QueryColumnExpressionCollection _expressions;

		#endregion

		#region Constructors: Public

		public ConcatQueryFunction(QueryColumnExpressionCollection expressions)
		{
			// A null collection and an empty one both raise ArgumentNullException here.
			if (expressions == null || expressions.Count == 0) {
				throw new ArgumentNullException(nameof(expressions));
			}
			Expressions.AddRange(expressions);
		}

		public ConcatQueryFunction(ConcatQueryFunction source) {
			var expressions = source.Expressions;
			if (expressions != null) {
				Expressions = new QueryColumnExpressionCollection(expressions);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The getter creates an empty collection on first read, so callers never see null.
		/// </summary>
		public QueryColumnExpressionCollection Expressions {
			get { return _expressions ?? (_expressions = new QueryColumnExpressionCollection()); }
			private set {
				_expressions = value;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void AddQueryColumnExpressions(QueryColumnExpressionCollection collection) {
			Expressions.ForEach(collection.Add);
		}

		#endregion

		#region Methods: Public

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			if (Expressions.Count == 0) {
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"Common.Exception.FunctionArgumentIsUndefined"), "expression"));
			}
			dbEngine.BuildQueryFunctionSqlText(sb, this);
		}

		/// <summary>
		/// Arguments are visited in list order, and each one adds its own parameters to the shared
		/// result collection.
		/// </summary>
		public override void AddUsingParameters(QueryParameterCollection resultParameters) {
			foreach (QueryColumnExpression columnExpression in Expressions) {
				QueryParameterUtilities.AddUsingParameters(columnExpression, resultParameters);
			}
		}

		public override object Clone() {
			return new ConcatQueryFunction(this);
		}

		#endregion

	}

}
