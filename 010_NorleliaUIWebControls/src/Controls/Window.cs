namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: Window

	/// <summary>
	/// A panel shown as a floating window over the page: modal or not, resizable, hidden or destroyed
	/// when closed.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.Window")]
	public class Window : Panel
	{
		#region Constructors: Public

		public Window() {
		}

		#endregion

		#region Constructors: Protected

		protected Window(Window source) : base(source) {
			Modal = source.Modal;
			Resizable = source.Resizable;
			FrameStyle = source.FrameStyle;
			CloseAction = source.CloseAction;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the window masks the page while it is shown.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool Modal {
			get {
				object value = ViewState["Modal"];
				return value != null && (bool)value;
			}
			set {
				ViewState["Modal"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user can resize the window.
		/// </summary>
		[DefaultValue(true)]
		public virtual bool Resizable {
			get {
				object value = ViewState["Resizable"];
				return value == null || (bool)value;
			}
			set {
				ViewState["Resizable"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the CSS style of the window's frame.
		/// </summary>
		[DefaultValue("")]
		public virtual string FrameStyle {
			get {
				return (string)ViewState["FrameStyle"] ?? string.Empty;
			}
			set {
				ViewState["FrameStyle"] = value;
			}
		}

		/// <summary>
		/// Gets or sets what closing the window does: destroys it or hides it to be shown again.
		/// </summary>
		[DefaultValue(CloseAction.Close)]
		public virtual CloseAction CloseAction {
			get {
				object value = ViewState["CloseAction"];
				return value == null ? CloseAction.Close : (CloseAction)value;
			}
			set {
				ViewState["CloseAction"] = value;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the script that creates the client object of the window, followed by the given
		/// script (which may use the window's client object).
		/// </summary>
		/// <param name="script">Script run after the window is created.</param>
		public string GenerateScript(string script) {
			return GetSafeConstructorByAjax(string.Empty, false) + (script ?? string.Empty);
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("modal", Modal, false);
			writer.WriteValue("resizable", Resizable, true);
			writer.WriteValue("frameStyle", FrameStyle, string.Empty);
			writer.WriteValueToLower("closeAction", CloseAction, CloseAction.Close);
		}

		public override object Clone() {
			return new Window(this);
		}

		#endregion
	}

	#endregion
}
