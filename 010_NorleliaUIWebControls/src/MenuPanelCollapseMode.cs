namespace Norlelia.UI.WebControls
{
	#region Enum: MenuPanelCollapseMode

	/// <summary>
	/// How the groups of a menu panel collapse.
	/// </summary>
	public enum MenuPanelCollapseMode
	{
		Multiple
	}

	#endregion
}
