namespace Norlelia.UI.WebControls
{
	#region Enum: CloseAction

	/// <summary>
	/// What the close button of a window does.
	/// </summary>
	public enum CloseAction
	{
		Close,
		Hide
	}

	#endregion
}
