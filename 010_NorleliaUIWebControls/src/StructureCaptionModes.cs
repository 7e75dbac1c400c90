namespace Norlelia.UI.WebControls
{
	#region Class: StructureCaptionModes

	/// <summary>
	/// Values of <see cref="DesigneModeManagerStructureCaptionMode"/> under the name that the design mode managers
	/// compare the designer settings with.
	/// </summary>
	public static class StructureCaptionModes
	{
		public const DesigneModeManagerStructureCaptionMode Name = DesigneModeManagerStructureCaptionMode.Name;
	}

	#endregion
}
