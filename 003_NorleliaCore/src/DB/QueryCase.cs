/*
 * Holds the WHEN items of a CASE expression in insertion order, plus an optional ELSE result, all
 * stored as QueryColumnExpression values. Each AddWhenItem overload wraps its result argument in a
 * new QueryColumnExpression and appends a QueryCaseItem. Each SetElseExpression overload replaces
 * ElseExpression, and the overload taking a QueryColumnExpression stores that instance as is. The
 * copy constructor, which Clone uses, rebuilds every item and the else expression, so the copy
 * shares none of them with the source.
 */
namespace Norlelia.Core.DB
{
	using System.Collections.ObjectModel;
	#region Class: QueryCase

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming",
		"CA1710:IdentifiersShouldHaveCorrectSuffix",
		Justification = "Соответствует спецификации")]
	public class QueryCase : Collection<QueryCaseItem>, System.ICloneable
	{
		#region Constructors: Public

		public QueryCase() {
		}

		/// <summary>
		///This is Copy constructor over <param name="source">source</param> QueryCase
		/// </summary>
		public QueryCase(QueryCase source)
		{
			// Items are copied one by one in enumeration order, so the copy keeps the WHEN
			// sequence; a null source throws here as soon as it is enumerated.
			foreach (QueryCaseItem item in source) {
				this.Add(new QueryCaseItem(item));
			}
			// A null ElseExpression stays null in the copy instead of becoming an empty
			// expression.
			QueryColumnExpression elseExpression = source.ElseExpression;
			if (elseExpression != null) {
				this.ElseExpression = new QueryColumnExpression(elseExpression);
			}
		}

		#endregion

		#region Properties: Public

		public QueryColumnExpression ElseExpression { get; set; }

		#endregion

		#region Methods: Public

		public object Clone()
		{
			return new QueryCase(this);
		}

		public void AddWhenItem(QueryCondition condition, string resultSourceColumnAlias)
		{
			QueryColumnExpression resultColumnExpression = new QueryColumnExpression(resultSourceColumnAlias);
			this.Add(new QueryCaseItem(condition, resultColumnExpression));
		}

		public void AddWhenItem(QueryCondition condition, Select resultSubSelect)
		{
			QueryColumnExpression resultColumnExpression = new QueryColumnExpression(resultSubSelect);
			this.Add(new QueryCaseItem(condition, resultColumnExpression));
		}

		/// <summary>
		/// When the query is not a Select, the QueryColumnExpression constructor throws
		/// InvalidTypeCastException before anything is added to the case.
		/// </summary>
		public void AddWhenItem(QueryCondition condition, Query resultSubSelectQuery)
		{
			QueryColumnExpression resultColumnExpression = new QueryColumnExpression(resultSubSelectQuery);
			this.Add(new QueryCaseItem(condition, resultColumnExpression));
		}

		public void AddWhenItem(QueryCondition condition, QueryParameter resultParameter)
		{
			QueryColumnExpression resultColumnExpression = new QueryColumnExpression(resultParameter);
			this.Add(new QueryCaseItem(condition, resultColumnExpression));
		}

		public void AddWhenItem(QueryCondition condition, QueryColumnExpression resultColumnExpression)
		{
			this.Add(new QueryCaseItem(condition, resultColumnExpression));
		}

		public void SetElseExpression(string sourceColumnAlias)
		{
			this.ElseExpression = new QueryColumnExpression(sourceColumnAlias);
		}

		public void SetElseExpression(Select subSelect)
		{
			this.ElseExpression = new QueryColumnExpression(subSelect);
		}

		public void SetElseExpression(Query subSelectQuery)
		{
			this.ElseExpression = new QueryColumnExpression(subSelectQuery);
		}

		public void SetElseExpression(QueryParameter parameter)
		{
			this.ElseExpression = new QueryColumnExpression(parameter);
		}

		public void SetElseExpression(QueryColumnExpression columnExpression)
		{
			// Stores the caller's own instance, so later changes to that object also show up in
			// this case's ELSE result.
			this.ElseExpression = columnExpression;
		}

		#endregion
	}

	#endregion
}
