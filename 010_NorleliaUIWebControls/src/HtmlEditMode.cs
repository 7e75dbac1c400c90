namespace Norlelia.UI.WebControls
{
	#region Enum: HtmlEditMode

	/// <summary>
	/// Editing mode of the HTML editor.
	/// </summary>
	public enum HtmlEditMode
	{
		FormatedTextEditMode
	}

	#endregion
}
