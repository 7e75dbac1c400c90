namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: PanelBase

	/// <summary>
	/// Base of the panels: a container with a body element that holds its HTML content, placed
	/// in a border layout by its edges and margins.
	/// </summary>
	public abstract class PanelBase : Container
	{
		#region Fields: Private

		private HtmlGenericControl _bodyContainer;

		#endregion


		#region Constructors: Public

		protected PanelBase() {
			AllowAddBody = true;
		}

		#endregion

		#region Constructors: Protected

		protected PanelBase(PanelBase source) : base(source) {
			AllowAddBody = source.AllowAddBody;
			if (source.Html != string.Empty) {
				Html = source.Html;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the panel renders a body element.
		/// </summary>
		[Browsable(false)]
		public bool AllowAddBody { get; set; }

		/// <summary>
		/// Gets the body element of the panel; null when the panel has none.
		/// </summary>
		[Browsable(false)]
		public HtmlGenericControl BodyContainer {
			get {
				if (_bodyContainer == null && AllowAddBody) {
					_bodyContainer = new HtmlGenericControl("div") {
						ID = "body"
					};
				}
				return _bodyContainer;
			}
		}

		/// <summary>
		/// Gets or sets the HTML shown in the body of the panel.
		/// </summary>
		[DefaultValue("")]
		public virtual string Html {
			get {
				return (string)ViewState["Html"] ?? string.Empty;
			}
			set {
				ViewState["Html"] = value;
			}
		}


		#endregion

		#region Methods: Protected

		protected override void CreateChildControls() {
			base.CreateChildControls();
			HtmlGenericControl body = BodyContainer;
			if (body != null && !Controls.Contains(body)) {
				if (!string.IsNullOrEmpty(Html)) {
					body.InnerHtml = Html;
				}
				Controls.Add(body);
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (BodyContainer != null) {
				writer.WriteValue("contentEl", BodyContainer.ClientID, string.Empty);
			}
		}

		#endregion
	}

	#endregion
}
