/*
 * Adds no events or settings to the button events; it exists so the file upload buttons have their
 * own events type, kept through cloning.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: FileUploadButtonAjaxEvents

	/// <summary>
	/// The events of the file upload buttons.
	/// </summary>
	public class FileUploadButtonAjaxEvents : ButtonAjaxEvents
	{
		#region Constructors: Public

		public FileUploadButtonAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		public FileUploadButtonAjaxEvents(FileUploadButtonAjaxEvents source) : base(source) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Copies through the copy constructor, so a clone stays of this type.
		/// </summary>
		public override object Clone() {
			return new FileUploadButtonAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
