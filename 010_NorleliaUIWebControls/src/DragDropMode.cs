namespace Norlelia.UI.WebControls
{
	#region Enum: DragDropMode

	/// <summary>
	/// Whether the items of a layout can be dragged; the client reads the lower-case name.
	/// </summary>
	public enum DragDropMode
	{
		None,
		DragDrop
	}

	#endregion
}
