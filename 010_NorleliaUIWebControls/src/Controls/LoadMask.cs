namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;

	#endregion

	#region Class: LoadMask

	/// <summary>
	/// The mask a control shows over itself while it loads, with its message.
	/// </summary>
	public class LoadMask : StateManagedItem
	{
		#region Fields: Protected

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		protected string _defaultMsg = "Loading...";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the text shown in the mask (defaults to 'Loading...').
		/// </summary>
		[DefaultValue("Loading...")]
		public virtual string Msg {
			get {
				return (string)ViewState["Msg"] ?? _defaultMsg;
			}
			set {
				ViewState["Msg"] = value;
			}
		}

		#endregion
	}

	#endregion
}
