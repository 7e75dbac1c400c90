using System;
using Norlelia.Common;

namespace Norlelia.Core.DB
{
	#region Class: Join

	/// <summary>
	/// Join entity.
	/// </summary>
	public class Join : ICloneable
	{
		#region Fields: Private

		/// <summary>
		/// Parent query.
		/// </summary>
		private Query _parentQuery;

		/// <summary>
		/// Root parent query condition.
		/// </summary>
		private QueryCondition _condition;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Source expression.
		/// </summary>
		public QuerySourceExpression SourceExpression { get; set; }

		/// <summary>
		/// Root parent query condition.
		/// </summary>
		public QueryCondition Condition {
			get {
				// Created lazily with the parent query captured at that moment. A copy made by the
				// copy constructor has no parent query, so this would get a null parent.
				return _condition ?? (_condition = new QueryCondition(_parentQuery));
			}
		}

		/// <summary>
		/// Join type. 
		/// </summary>
		public JoinType JoinType { get; set; }

		#endregion

		#region Constructors: Public

		public Join() {}

		public Join(Query parentQuery) {
			_parentQuery = parentQuery;
		}

		public Join(Select parentSelect, JoinType joinType) {
			_parentQuery = parentSelect;
			JoinType = joinType;
		}

		/// <summary>
		/// The parent query is not copied. The copy can be read and rendered, but On() on it would
		/// fail at SetCurrentRootCondition.
		/// </summary>
		public Join(Join source) {
			if (source.SourceExpression != null) {
				SourceExpression = new QuerySourceExpression(source.SourceExpression);
			}
			if (source._condition != null) {
				_condition = new QueryCondition(source._condition);
			}
			JoinType = source.JoinType;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Add join <see cref="QueryCondition"/>.
		/// </summary>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		private QueryCondition AddOnCondition() {
			// The parent's current root condition is pointed at this join's condition first, so
			// later fluent calls such as And/Or go into the ON clause and not into WHERE.
			_parentQuery.SetCurrentRootCondition(Condition);
			var condition = new QueryCondition(_parentQuery);
			// Each On call appends a new child condition and never replaces one, so repeated calls
			// build up the ON clause.
			Condition.Add(condition);
			return condition;
		}

		/// <summary>
		/// Add join <see cref="QueryCondition"/>.
		/// </summary>
		/// <param name="columnExpression">Expression of column.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		private QueryCondition AddOnCondition(QueryColumnExpression columnExpression) {
			_parentQuery.SetCurrentRootCondition(Condition);
			var condition = new QueryCondition(_parentQuery) {
				LeftExpression = columnExpression
			};
			Condition.Add(condition);
			return condition;
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new Join(this);
		}

		/// <summary>
		/// Set alias of source expression.
		/// </summary>
		/// <param name="alias">Alias of source expression.</param>
		/// <returns><see cref="Join"/> with new alias.</returns>
		public Join As(string alias) {
			// Throws NullReferenceException if SourceExpression has not been set.
			SourceExpression.Alias = alias;
			return this;
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On() {
			// Returns the new child condition, not the join, so the chain continues on the
			// condition.
			return AddOnCondition();
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <param name="sourceColumnAlias">Source column alias.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On(string sourceColumnAlias) {
			return AddOnCondition(new QueryColumnExpression(sourceColumnAlias));
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <param name="sourceAlias">Source alias.</param>
		/// <param name="sourceColumnAlias">Source column alias.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On(string sourceAlias, string sourceColumnAlias) {
			return AddOnCondition(new QueryColumnExpression(sourceAlias, sourceColumnAlias));
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <param name="subSelect">Sub select query.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On(Select subSelect) {
			return AddOnCondition(new QueryColumnExpression(subSelect));
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <param name="subSelectQuery">Query expression.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On(Query subSelectQuery) {
			return AddOnCondition(new QueryColumnExpression(subSelectQuery));
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <param name="parameter">Query parameter.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On(QueryParameter parameter) {
			return AddOnCondition(new QueryColumnExpression(parameter));
		}

		/// <summary>
		/// Add <see cref="QueryCondition"/> for join.
		/// </summary>
		/// <param name="columnExpression">Expression of column.</param>
		/// <returns>Join <see cref="QueryCondition"/>.</returns>
		public QueryCondition On(QueryColumnExpression columnExpression) {
			return AddOnCondition(columnExpression);
		}

		#endregion

	}

	#endregion

}
