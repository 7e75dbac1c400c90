namespace Norlelia.UI.WebControls
{
	#region Enum: ControlImageSource

	/// <summary>
	/// Source an image of a control is taken from.
	/// </summary>
	public enum ControlImageSource
	{
		None,
		Url,
		ResourceManager,
		ImageList,
		ImageListSchema,
		Image,
		EntityColumn
	}

	#endregion
}
