namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;

	#endregion

	#region Class: SilverlightScriptableEvent

	/// <summary>
	/// An event of a Silverlight component that its page script listens to, by name.
	/// </summary>
	public class SilverlightScriptableEvent : StateManagedItem
	{
		#region Properties: Public

		[DefaultValue(null), NotifyParentProperty(true)]
		public string Name {
			get {
				return (string)ViewState["Name"];
			}
			set {
				ViewState["Name"] = value;
			}
		}

		#endregion
	}

	#endregion
}
