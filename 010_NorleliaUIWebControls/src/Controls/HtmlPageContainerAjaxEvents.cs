/*
 * Ajax event holder for page containers that adds no events to LayoutControlAjaxEvents and only
 * supplies constructors and a typed Clone.
 */
namespace Norlelia.UI.WebControls.Controls
{
	/// <summary>
	/// Содержит информацию о переопределенных в контейнере событиях AJAX.
	/// </summary>
    public class HtmlPageContainerAjaxEvents: LayoutControlAjaxEvents
    {
        #region Constructors: Public

        public HtmlPageContainerAjaxEvents(WebControl parentControl): base(parentControl)
		{
		}

        public HtmlPageContainerAjaxEvents(HtmlPageContainerAjaxEvents source): base(source)
		{
		}

        #endregion

        #region Methods: Public

        public override object Clone()
        {
            // Returns a copy of its own type through the copy constructor.
            return new HtmlPageContainerAjaxEvents(this);
        }

        #endregion

    }
}
