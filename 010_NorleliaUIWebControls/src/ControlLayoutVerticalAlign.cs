namespace Norlelia.UI.WebControls
{
	#region Enum: ControlLayoutVerticalAlign

	/// <summary>
	/// Vertical alignment of the items of a control layout.
	/// </summary>
	public enum ControlLayoutVerticalAlign
	{
		Top
	}

	#endregion
}
