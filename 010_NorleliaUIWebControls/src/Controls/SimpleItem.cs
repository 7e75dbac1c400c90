/*
 * Keeps the name and value in view state under the keys "Name" and "Value". Each reads as null
 * until it is set, which matches the DefaultValue(null) attributes, and
 * SimpleItemCollection.SetItemValue finds items by this name.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;

	#endregion

	#region Class: SimpleItem

	/// <summary>
	/// A named value (a parameter handed to a Silverlight component).
	/// </summary>
	public class SimpleItem : StateManagedItem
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

		[DefaultValue(null), NotifyParentProperty(true)]
		public string Value {
			get {
				return (string)ViewState["Value"];
			}
			set {
				ViewState["Value"] = value;
			}
		}

		#endregion
	}

	#endregion
}
