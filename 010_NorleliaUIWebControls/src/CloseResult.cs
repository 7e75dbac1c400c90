namespace Norlelia.UI.WebControls
{
	#region Enum: CloseResult

	/// <summary>
	/// Result a window is closed with.
	/// </summary>
	public enum CloseResult
	{
		None,
		Ok,
		Cancel
	}

	#endregion
}
