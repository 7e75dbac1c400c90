namespace Norlelia.UI.WebControls
{
	#region Enum: ViewStateMode

	/// <summary>
	/// Whether the view state of the page is sent with an ajax event.
	/// </summary>
	public enum ViewStateMode
	{
		Exclude,
		Include
	}

	#endregion
}
