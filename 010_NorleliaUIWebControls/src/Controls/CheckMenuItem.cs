/*
 * A menu item that the client creates as the class named in its InstanceOf attribute. It adds no
 * members of its own.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Class: CheckMenuItem

	/// <summary>
	/// A menu item with a check box.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.CheckMenuItem")]
	public class CheckMenuItem : MenuItem
	{
		#region Constructors: Public

		public CheckMenuItem() {
		}

		#endregion

		#region Constructors: Protected

		protected CheckMenuItem(CheckMenuItem source) : base(source) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Overridden so that a clone keeps the CheckMenuItem type, and with it that client class.
		/// </summary>
		public override object Clone() {
			return new CheckMenuItem(this);
		}

		#endregion
	}

	#endregion
}
