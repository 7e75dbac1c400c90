/*
 * Holds one branch of a CASE expression: a condition block, always present, that collects added
 * conditions, plus the result expression the branch yields. Clone goes through the copy
 * constructor, which builds new condition and result objects from the source's.
 */
using System;

namespace Norlelia.Core.DB
{

	#region Class: QueryCaseItem

	public class QueryCaseItem : ICloneable
	{

		private readonly QueryCondition _condition = new QueryCondition();

		#region Constructors: Public

		public QueryCaseItem() {
		}

		public QueryCaseItem(QueryCondition condition, QueryColumnExpression resultExpression) {
			// The given condition becomes a child of this item's own block; it does not replace
			// the block.
			Condition.Add(condition);
			ResultExpression = resultExpression;
		}

		public QueryCaseItem(QueryCaseItem source) {
			QueryCondition condition = source.Condition;
			if (condition != null) {
				// Replaces the empty block from the field initializer; a readonly field may still
				// be assigned inside a constructor.
				_condition = new QueryCondition(condition);
			}
			QueryColumnExpression resultExpression = source.ResultExpression;
			if (resultExpression != null) {
				ResultExpression = new QueryColumnExpression(resultExpression);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Блок условия.
		/// </summary>
		public QueryCondition Condition {
			get { return _condition; }
		}

		/// <summary>
		/// Выражение результата для операции SimpleCase.
		/// </summary>
		public QueryColumnExpression ResultExpression { get; set; }


		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает копию объекта.
		/// </summary>
		/// <returns>Копия объекта.</returns>
		public object Clone() {
			return new QueryCaseItem(this);
		}

		/// <summary>
		/// Добавляет в блок условие.
		/// </summary>
		/// <param name="condition">Условие.</param>
		public void AddCondition(QueryCondition condition) {
			Condition.Add(condition);
		}

		#endregion

	}

	#endregion

}
