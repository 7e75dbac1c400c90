/*
 * Describes one FROM or JOIN source of a query, which is a schema name, a sub-select or raw SQL
 * text, chosen by ExpressionType, together with an optional alias and hints. Constructors set the
 * type to match the value they receive, and the parameterless one leaves all properties at their
 * defaults. Hints are created only when first read, and HasHints checks for them without creating
 * them.
 */
namespace Norlelia.Core.DB
{

	#region Class: QuerySourceExpression

	public class QuerySourceExpression : IQueryExpression, System.ICloneable
	{

		#region Fields: Private

		private HintCollection _hints;

		#endregion

		#region Constructors: Public

		public QuerySourceExpression() {
		}
		
		public QuerySourceExpression(string schemaName) {
			ExpressionType = QuerySourceExpressionType.SchemaName;
			SchemaName = schemaName;
		}

		public QuerySourceExpression(string schemaName, string alias) {
			ExpressionType = QuerySourceExpressionType.SchemaName;
			SchemaName = schemaName;
			Alias = alias;
		}

		public QuerySourceExpression(Select subSelect) {
			ExpressionType = QuerySourceExpressionType.SubSelect;
			SubSelect = subSelect;
		}

		public QuerySourceExpression(Select subSelect, string alias) {
			ExpressionType = QuerySourceExpressionType.SubSelect;
			SubSelect = subSelect;
			Alias = alias;
		}

		/// <summary>
		/// A null query is accepted and gives a SubSelect-typed source with no Select, but a
		/// non-null query that is not a Select throws InvalidTypeCastException.
		/// </summary>
		public QuerySourceExpression(Query subSelectQuery) {
			var subSelect = subSelectQuery as Select;
			if ((subSelect == null) && (subSelectQuery != null)) {
				throw new Norlelia.Common.InvalidTypeCastException(subSelectQuery.GetType(), typeof(Select));
			}
			ExpressionType = QuerySourceExpressionType.SubSelect;
			SubSelect = subSelect;
		}

		public QuerySourceExpression(Query subSelectQuery, string alias)
			: this(subSelectQuery) {
			Alias = alias;
		}

		/// <summary>
		/// Builds new HintCollection and Select objects from the source's instead of sharing them;
		/// a source with an empty hint collection leaves _hints null here.
		/// </summary>
		public QuerySourceExpression(QuerySourceExpression source) {
			ExpressionType = source.ExpressionType;
			Alias = source.Alias;
			SchemaName = source.SchemaName;
			if (source.HasHints) {
				_hints = new HintCollection(source.Hints);
			}
			Select subSelect = source.SubSelect;
			if (subSelect != null) {
				SubSelect = new Select(subSelect);
			}
			SqlText = source.SqlText;
		}

		#endregion

		#region Properties: Public

		public QuerySourceExpressionType ExpressionType {
			get; set;
		}

		public string Alias {
			get; set;
		}

		public string SchemaName {
			get; set;
		}

		public Select SubSelect {
			get; set;
		}

		public string SqlText {
			get; set;
		}

		public HintCollection Hints {
			get {
				// Created on first read, so reading Hints always returns a collection but
				// allocates one.
				return _hints ?? (_hints = new HintCollection());
			}
		}

		public bool HasHints {
			get {
				return _hints != null && _hints.Count > 0;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns a new object built by the copy constructor.
		/// </summary>
		public object Clone() {
			return new QuerySourceExpression(this);
		}

		#endregion

	}

	#endregion
}
