namespace Norlelia.UI.WebControls.Controls {
	using System;

	/// <span class="langru">Предоставляет данные для события <see cref="FilterEditButton.AfterCustomFilterEdit"/>.</span>
	/// <span class="langen">Provides data for the <see cref="FilterEditButton.AfterCustomFilterEdit"/> event.</span>
	public class AfterCustomFilterEditEventArgs : EventArgs {

		#region Fields

		/// <summary>
		/// Shared instance with no filter; reading its CustomFilterValue or
		/// CustomFilterDisplayValue throws, because DataSourceFilter is null.
		/// </summary>
		private static readonly AfterCustomFilterEditEventArgs _empty;

		#endregion

		#region Constructors: Static

		/// <summary>
		/// Инициализирует экземпляр статического класса.
		/// Initializes a static class instance.
		/// </summary>
		static AfterCustomFilterEditEventArgs() {
			_empty = new AfterCustomFilterEditEventArgs();
		}

		#endregion

		#region Constructors: Private 

		private AfterCustomFilterEditEventArgs() {
		}

		#endregion

		#region Constructors: Public

		/// <span class="langru">Создает экземпляр класса <see cref="AfterCustomFilterEditEventArgs"/> с заданным фильтром <paramref name="dataSourceFilter"/>.</span>
		/// <span class="langen">Creates instance of the <see cref="AfterCustomFilterEditEventArgs"/> class for the <paramref name="dataSourceFilter"/>.</span>
		/// <param name="dataSourceFilter"><span class="langru">Фильтр элемента.</span><span class="langen">Filter item.</span></param>
		public AfterCustomFilterEditEventArgs(DataSourceFilter dataSourceFilter) {
			// Only filters whose right expression is Custom are accepted; any other type throws
			// ArgumentException.
			if (dataSourceFilter.RightExpression.Type != DataSourceFilterExpressionType.Custom) {
				throw new ArgumentException();
			}
			DataSourceFilter = dataSourceFilter;
		}

		#endregion

		#region Properties: Public

		/// <span class="langru">Пустое значение <see cref="AfterCustomFilterEditEventArgs"/>.</span>
		/// <span class="langen">Empty <see cref="AfterCustomFilterEditEventArgs"/>.</span>
		public static AfterCustomFilterEditEventArgs Empty {
			get {
				return _empty;
			}
		}

		/// <span class="langru">Фильтр элемента.</span>
		/// <span class="langen">Filter item.</span>
		public DataSourceFilter DataSourceFilter { get; private set; }

		/// <span class="langru">Значение свойства пользовательского фильтра.</span>
		/// <span class="langen">Custom filter property value.</span>
		public object CustomFilterValue {
			get {
				// Reads and writes the first parameter of the filter's right expression directly,
				// so changes affect the filter passed to the constructor.
				return DataSourceFilter.RightExpression.Parameters[0].Value;
			} set {
				DataSourceFilter.RightExpression.Parameters[0].Value = value;
			}
		}

		/// <span class="langru">Значение свойства пользовательского фильтра для отображения.</span>
		/// <span class="langen">Custom filter property display value.</span>
		public string CustomFilterDisplayValue {
			get {
				return DataSourceFilter.RightExpression.Parameters[0].DisplayValue;
			} set {
				DataSourceFilter.RightExpression.Parameters[0].DisplayValue = value;
			}
		}
		
		#endregion

	}

}
