namespace Norlelia.UI.WebControls.Controls
{
	using System.Web.UI;
	using Norlelia.Common;
	using Utilities;

	/// <summary>
	/// События Ajax, поддерживаемые элементом управления типа <see cref="ImageList"/>.
	/// </summary>
	public class ImageListAjaxEvents : ComponentBaseAjaxEvents
	{
		#region Constructors
		public ImageListAjaxEvents(WebControl parentControl)
			: base(parentControl) { }

		public ImageListAjaxEvents(ImageListAjaxEvents source)
			: base(source) { }
		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает клон контрола
		/// </summary>
		/// <returns>Клон контрола</returns>
		public override object Clone() {
			return new ImageListAjaxEvents(this);
		}

		/// <summary>
		/// Adds nothing to the base metadata; the override only keeps the extension point.
		/// </summary>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
		}
		#endregion
	}
}
