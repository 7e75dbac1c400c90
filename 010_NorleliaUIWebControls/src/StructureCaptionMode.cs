namespace Norlelia.UI.WebControls
{
	#region Class: StructureCaptionMode

	/// <summary>
	/// Values of <see cref="DesigneModeManagerStructureCaptionMode"/> under the name that the design mode managers
	/// compare the designer settings with.
	/// </summary>
	public static class StructureCaptionMode
	{
		public const DesigneModeManagerStructureCaptionMode Name = DesigneModeManagerStructureCaptionMode.Name;
		public const DesigneModeManagerStructureCaptionMode Caption = DesigneModeManagerStructureCaptionMode.Caption;
	}

	#endregion
}
