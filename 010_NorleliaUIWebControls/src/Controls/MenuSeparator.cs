namespace Norlelia.UI.WebControls.Controls
{
	#region Class: MenuSeparator

	/// <summary>
	/// A line that separates the items of a menu.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.MenuSeparator")]
	public class MenuSeparator : BaseMenuItem
	{
		#region Constructors: Public

		public MenuSeparator() {
		}

		#endregion

		#region Constructors: Protected

		protected MenuSeparator(MenuSeparator source) : base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new MenuSeparator(this);
		}

		#endregion
	}

	#endregion
}
