namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;
	using Norlelia.Common;

	#endregion

	#region Class: LinkConfig

	/// <summary>
	/// A link put into the text of a label or a message panel: the client shows its caption as a link
	/// (to <see cref="Url"/>, else raising the link's event with <see cref="LinkId"/>).
	/// </summary>
	public class LinkConfig : StateManagedItem
	{
		#region Fields: Private

		private LocalizableString _caption;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the identifier of the link in the text.
		/// </summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string LinkId {
			get {
				return (string)ViewState["LinkId"];
			}
			set {
				ViewState["LinkId"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the text shown as the link.
		/// </summary>
		[NotifyParentProperty(true)]
		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}

		/// <summary>
		/// Gets or sets the CSS class of the link.
		/// </summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string Cls {
			get {
				return (string)ViewState["Cls"];
			}
			set {
				ViewState["Cls"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the address the link opens.
		/// </summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string Url {
			get {
				return (string)ViewState["Url"];
			}
			set {
				ViewState["Url"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the image shown beside the link.
		/// </summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string ImageName {
			get {
				return (string)ViewState["ImageName"];
			}
			set {
				ViewState["ImageName"] = value;
			}
		}

		#endregion
	}

	#endregion
}
