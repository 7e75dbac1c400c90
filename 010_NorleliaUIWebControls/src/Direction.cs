namespace Norlelia.UI.WebControls
{
	#region Enum: Direction

	/// <summary>
	/// Direction in which a layout places its items.
	/// </summary>
	public enum Direction
	{
		Vertical,
		Horizontal
	}

	#endregion
}
