namespace Norlelia.UI.WebControls
{
	#region Enum: ColorEditDisplayMode

	/// <summary>
	/// What the color editor shows.
	/// </summary>
	public enum ColorEditDisplayMode
	{
		Color
	}

	#endregion
}
