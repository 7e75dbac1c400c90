/*
 * Keeps an ordered list of QueryColumnExpression items, with Add and AddRange overloads that wrap
 * strings, parameters, queries and functions into new expressions before appending them.
 * FindByAlias, ExistsByAlias and GetByAlias compare only the Alias property ordinally, while
 * GetUniqueAlias counts an item's Alias, or its SourceColumnAlias when Alias is null, as taken and
 * builds a numbered name within a length limit. The copy constructor, used by Clone, copies each
 * expression through the QueryColumnExpression copy constructor.
 */
namespace Norlelia.Core.DB
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#region Class: QueryColumnExpressionCollection

	public class QueryColumnExpressionCollection : Collection<QueryColumnExpression>, System.ICloneable
	{
		#region Constructors: Public

		public QueryColumnExpressionCollection() {
		}

		/// <summary>
		///This is Copy constructor over <param name="source">source</param> instance
		/// </summary>
		public QueryColumnExpressionCollection(QueryColumnExpressionCollection source)
		{
			foreach (QueryColumnExpression expression in source) {
				this.Add(new QueryColumnExpression(expression));
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Uniqueness is checked against each item's output name (its Alias, else its
		/// SourceColumnAlias) with an ordinal, case-sensitive comparison.
		/// </summary>
		private bool IsNotUniqueQueryColumnAlias(string queryColumnAlias)
		{
			foreach (QueryColumnExpression expression in this) {
				if (string.CompareOrdinal(queryColumnAlias, expression.Alias ?? expression.SourceColumnAlias) == 0) {
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Methods: Public

		public object Clone()
		{
			return new QueryColumnExpressionCollection(this);
		}

		public void AddExpression(IQueryColumnExpressionConvertible expression)
		{
			// Null is rejected before GetQueryColumnExpression is called; the returned instance is
			// added without copying.
			if (expression == null) {
				throw new System.ArgumentNullException("expression");
			}
			base.Add(expression.GetQueryColumnExpression());
		}

		public void Add(string sourceColumnAlias)
		{
			base.Add(new QueryColumnExpression(sourceColumnAlias));
		}

		public void Add(string sourceAlias, string sourceColumnAlias)
		{
			base.Add(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		public void Add(QueryParameter parameter)
		{
			base.Add(new QueryColumnExpression(parameter));
		}

		public void Add(Select subSelect)
		{
			base.Add(new QueryColumnExpression(subSelect));
		}

		public void Add(Query subSelectQuery)
		{
			base.Add(new QueryColumnExpression(subSelectQuery));
		}

		public void Add(QueryFunction queryFunction)
		{
			this.Add(new QueryColumnExpression(queryFunction));
		}

		public void AddExpressionsRange(IEnumerable<IQueryColumnExpressionConvertible> expressions)
		{
			// Each element goes through AddExpression, so a null element throws
			// ArgumentNullException after the earlier elements have already been added.
			foreach (IQueryColumnExpressionConvertible expression in expressions) {
				this.AddExpression(expression);
			}
		}

		public void AddRange(IEnumerable<QueryColumnExpression> columnExpressions)
		{
			// Unlike AddExpressionsRange, this adds the given instances directly, with no null
			// check and no copy.
			foreach (QueryColumnExpression expression in columnExpressions) {
				base.Add(expression);
			}
		}

		public void AddRange(IEnumerable<string> sourceColumnAliases)
		{
			foreach (string alias in sourceColumnAliases) {
				base.Add(new QueryColumnExpression(alias));
			}
		}

		public void AddRange(IEnumerable<QueryParameter> parameters)
		{
			foreach (QueryParameter parameter in parameters) {
				base.Add(new QueryColumnExpression(parameter));
			}
		}

		public bool ExistsByAlias(string alias)
		{
			return FindByAlias(alias) != null;
		}

		public QueryColumnExpression FindByAlias(string alias)
		{
			// Items that have only a SourceColumnAlias never match here. string.CompareOrdinal
			// treats two nulls as equal, so a null alias returns the first item whose Alias is
			// null; GetByAlias rejects null and empty first.
			foreach (QueryColumnExpression expression in this) {
				if (string.CompareOrdinal(expression.Alias, alias) == 0) {
					return expression;
				}
			}
			return null;
		}

		public QueryColumnExpression GetByAlias(string alias)
		{
			if (string.IsNullOrEmpty(alias)) {
				throw new ArgumentNullOrEmptyException("alias");
			}
			foreach (QueryColumnExpression expression in this) {
				if (string.CompareOrdinal(expression.Alias, alias) == 0) {
					return expression;
				}
			}
			// Reached only when no item's Alias matches; the alias is passed as the argument for
			// the localized message.
			throw new Norlelia.Common.ItemNotFoundException(
				(string)new LocalizableString("Norlelia.Core", "QueryColumnExpressionCollection.Exception.ColumnByAliasNotFound"),
				new string[] { alias });
		}

		public string GetUniqueAlias(string alias, int aliasMaxLength)
		{
			string uniqueAlias;
			int postfix = 0;
			// Example with aliasMaxLength 10: "Amount" is returned as is when free, else it
			// becomes "Amount1", "Amount2" and so on. "VeryLongAliasName" is cut to nine
			// characters and numbered, giving "VeryLongA1"; if that is taken, the candidate has
			// reached the limit, so one more character is cut and the counter restarts, giving
			// "VeryLong1".
			if (alias.Length > aliasMaxLength) {
				alias = alias.Substring(0, aliasMaxLength - 1);
				uniqueAlias = alias + (++postfix);
			} else {
				uniqueAlias = alias;
			}
			while (IsNotUniqueQueryColumnAlias(uniqueAlias)) {
				// Once a candidate reaches the limit, cutting one character from the base and
				// restarting the counter at 1 keeps the next candidate shorter than aliasMaxLength
				// while the postfix has one digit.
				if (uniqueAlias.Length >= aliasMaxLength) {
					postfix = 0;
					alias = alias.Substring(0, alias.Length - 1);
				}
				uniqueAlias = alias + (++postfix);
			}
			return uniqueAlias;
		}

		#endregion
	}

	#endregion
}
