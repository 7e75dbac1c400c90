namespace Norlelia.UI.WebControls.Controls {
	using System;
	using System.ComponentModel;

	/// <span class="langru">Предоставляет данные для события <see cref="FilterEditButton.BeforeCustomFilterEdit"/>.</span>
	/// <span class="langen">Provides data for the <see cref="FilterEditButton.BeforeCustomFilterEdit"/> event.</span>
	public class BeforeCustomFilterEditEventArgs : CancelEventArgs {

		#region Fields

		/// <summary>
		/// Shared instance with no filter; reading its CustomFilterValue or
		/// CustomFilterDisplayValue throws, because DataSourceFilter is null.
		/// </summary>
		private static readonly BeforeCustomFilterEditEventArgs _empty;

		#endregion

		#region Constructors: Static

		/// <summary>
		/// Инициализирует экземпляр статического класса.
		/// Initializes a static class instance.
		/// </summary>
		static BeforeCustomFilterEditEventArgs() {
			_empty = new BeforeCustomFilterEditEventArgs();
		}

		#endregion

		#region Constructors: Private 

		private BeforeCustomFilterEditEventArgs() {
		}

		#endregion

		#region Constructors: Public

		/// <span class="langru">Создает экземпляр класса <see cref="BeforeCustomFilterEditEventArgs"/> с заданным фильтром <paramref name="dataSourceFilter"/>.</span>
		/// <span class="langen">Creates instance of the <see cref="BeforeCustomFilterEditEventArgs"/> class for the <paramref name="dataSourceFilter"/>.</span>
		/// <param name="dataSourceFilter"><span class="langru">Фильтр элемента.</span><span class="langen">Filter item.</span></param>
		public BeforeCustomFilterEditEventArgs(DataSourceFilter dataSourceFilter) {
			// Only filters whose right expression is Custom are accepted; any other type throws
			// ArgumentException. A null filter throws NullReferenceException here.
			if (dataSourceFilter.RightExpression.Type != DataSourceFilterExpressionType.Custom) {
				throw new ArgumentException();
			}
			DataSourceFilter = dataSourceFilter;
		}

		#endregion

		#region Properties: Public

		/// <span class="langru">Пустое значение <see cref="BeforeCustomFilterEditEventArgs"/>.</span>
		/// <span class="langen">Empty <see cref="BeforeCustomFilterEditEventArgs"/>.</span>
		public static BeforeCustomFilterEditEventArgs Empty {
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
				// Assumes the custom expression has at least one parameter and uses only the first
				// one. Writes go straight into the filter itself.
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
