namespace Norlelia.UI.WebControls
{
	#region Enum: ToolButtonAction

	/// <summary>
	/// Which actions the tool buttons of a list control offer.
	/// </summary>
	public enum ToolButtonAction
	{
		All
	}

	#endregion
}
