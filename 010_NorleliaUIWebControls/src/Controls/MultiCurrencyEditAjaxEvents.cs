namespace Norlelia.UI.WebControls.Controls
{
    /// <summary>
    /// Содержит информацию о переопределенных в мультивалютном поле событиях AJAX.
    /// </summary>
    public class MultiCurrencyEditAjaxEvents : CompositeLayoutControlAjaxEvents
    {
        #region Constructors: Public

        public MultiCurrencyEditAjaxEvents(WebControl parentControl): base(parentControl)
        {
        }

        public MultiCurrencyEditAjaxEvents(MultiCurrencyEditAjaxEvents source): base(source)
        {
        }

        #endregion

        #region Methods: Protected

        /// <summary>
        /// Возвращает список аргументов события изменения значения.
        /// </summary>
        protected override string[] GetChangeEventArguments()
        {
            // Keeps the three base arguments in the same order and appends propertyName as the
            // fourth, so listeners written for the base signature still line up.
            return new[] { "el", "newValue", "oldValue", "propertyName" };
        }
        #endregion
    }
}
