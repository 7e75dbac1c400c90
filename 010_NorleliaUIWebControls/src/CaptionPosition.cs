namespace Norlelia.UI.WebControls
{
	#region Enum: CaptionPosition

	/// <summary>
	/// Position of the caption of a composite control.
	/// </summary>
	public enum CaptionPosition
	{
		None,
		Left
	}

	#endregion
}
