namespace Norlelia.UI.WebControls
{
	#region Enum: LabelDisplayStyle

	/// <summary>
	/// Display style of a label.
	/// </summary>
	public enum LabelDisplayStyle
	{
		Label
	}

	#endregion
}
