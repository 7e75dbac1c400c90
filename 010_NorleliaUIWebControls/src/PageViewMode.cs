namespace Norlelia.UI.WebControls
{
	#region Enum: PageViewMode

	/// <summary>
	/// Mode a page is shown in.
	/// </summary>
	public enum PageViewMode
	{
		Runtime,
		Design,
		Preview
	}

	#endregion
}
