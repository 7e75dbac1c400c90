namespace Norlelia.UI.WebControls
{
	#region Class: TreeItemCaptionDisplayMode

	/// <summary>
	/// Values of <see cref="DesigneModeManagerStructureCaptionMode"/> under the name that the value list design
	/// mode manager compares the designer settings with.
	/// </summary>
	public static class TreeItemCaptionDisplayMode
	{
		public const DesigneModeManagerStructureCaptionMode ItemName = DesigneModeManagerStructureCaptionMode.Name;
	}

	#endregion
}
