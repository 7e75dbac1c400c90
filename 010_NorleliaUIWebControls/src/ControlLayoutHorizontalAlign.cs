namespace Norlelia.UI.WebControls
{
	#region Enum: ControlLayoutHorizontalAlign

	/// <summary>
	/// Horizontal alignment of the items of a control layout.
	/// </summary>
	public enum ControlLayoutHorizontalAlign
	{
		Left
	}

	#endregion
}
