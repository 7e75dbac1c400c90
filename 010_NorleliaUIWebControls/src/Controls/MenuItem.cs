namespace Norlelia.UI.WebControls.Controls
{
	#region Class: MenuItem

	/// <summary>
	/// An item of a menu (of a tool button, a menu panel or a tree grid) that the user can click.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.MenuItem")]
	public class MenuItem : BaseMenuItem
	{
		#region Constructors: Public

		public MenuItem() {
		}

		#endregion

		#region Constructors: Protected

		protected MenuItem(MenuItem source) : base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new MenuItem(this);
		}

		#endregion
	}

	#endregion
}
