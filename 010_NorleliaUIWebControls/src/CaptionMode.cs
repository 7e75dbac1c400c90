namespace Norlelia.UI.WebControls
{
	#region Class: CaptionMode

	/// <summary>
	/// Values of <see cref="DesigneModeManagerStructureCaptionMode"/> under the name that the design mode managers
	/// compare the designer settings with.
	/// </summary>
	public static class CaptionMode
	{
		public const DesigneModeManagerStructureCaptionMode Name = DesigneModeManagerStructureCaptionMode.Name;
	}

	#endregion
}
