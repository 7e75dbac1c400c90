namespace Norlelia.UI.WebControls
{
	#region Enum: ControlLayoutDisplayStyle

	/// <summary>
	/// Display style of a control layout.
	/// </summary>
	public enum ControlLayoutDisplayStyle
	{
		None,
		Footer
	}

	#endregion
}
