namespace Norlelia.UI.WebControls
{
	#region Enum: ShadowMode

	/// <summary>
	/// Shadow style of a floating element.
	/// </summary>
	public enum ShadowMode
	{
		Sides
	}

	#endregion
}
