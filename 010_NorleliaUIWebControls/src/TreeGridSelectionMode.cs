namespace Norlelia.UI.WebControls
{
	#region Enum: TreeGridSelectionMode

	/// <summary>
	/// Selection mode of a tree grid.
	/// </summary>
	public enum TreeGridSelectionMode
	{
		SingleRow,
		MultiRows
	}

	#endregion
}
