namespace Norlelia.UI.WebControls
{
	#region Enum: DesigneModeManagerStructureCaptionMode

	/// <summary>
	/// What the structure tree of a designer shows as the caption of an item.
	/// </summary>
	public enum DesigneModeManagerStructureCaptionMode
	{
		Name,
		Caption,
		ID
	}

	#endregion
}
