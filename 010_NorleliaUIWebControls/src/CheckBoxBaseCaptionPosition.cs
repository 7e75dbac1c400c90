namespace Norlelia.UI.WebControls
{
	#region Enum: CheckBoxBaseCaptionPosition

	/// <summary>
	/// Position of the caption of a check box.
	/// </summary>
	public enum CheckBoxBaseCaptionPosition
	{
		Right
	}

	#endregion
}
