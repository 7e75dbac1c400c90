namespace Norlelia.Core.DB {
	#region Class: PageableSelectCondition

	/// <summary>
	/// This holds the parts of a paging filter: the expression being compared, its sort order and
	/// the last value already returned.
	/// </summary>
	public class PageableSelectCondition {

		#region Constructors: Public

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="PageableSelectCondition"/>.
		/// </summary>
		public PageableSelectCondition() {
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="PageableSelectCondition"/> на
		/// основе указанного экземпляра этого класса.
		/// </summary>
		public PageableSelectCondition(PageableSelectCondition source) {
			// Each part is copied only when it is set. A null part stays null in the copy, and no
			// part is shared with the source.
			if (source.LeftExpression != null) {
				LeftExpression = new QueryColumnExpression(source.LeftExpression);
			}
			if (source.OrderByItem != null) {
				OrderByItem = new OrderByItem(source.OrderByItem);
			}
			// Copying the parameter lets the clone move to the next page by changing its last
			// value without touching the source condition.
			if (source.LastValueParameter != null) {
				LastValueParameter = new QueryParameter(source.LastValueParameter);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Имеет значение, указывающее выражение в условии страницы.
		/// </summary>
		public QueryColumnExpression LeftExpression {
			get; set;
		}

		/// <summary>
		/// Представляет значение, указывающее параметры сортировки.
		/// </summary>
		public OrderByItem OrderByItem {
			get; set;
		}

		/// <summary>
		/// Представляет значение условия страницы.
		/// </summary>
		public QueryParameter LastValueParameter {
			get; set;
		}

		#endregion

	}

	#endregion
}
