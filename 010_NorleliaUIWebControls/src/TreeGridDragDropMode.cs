namespace Norlelia.UI.WebControls
{
	#region Enum: TreeGridDragDropMode

	/// <summary>
	/// Drag and drop mode of a tree grid.
	/// </summary>
	public enum TreeGridDragDropMode
	{
		Normal
	}

	#endregion
}
