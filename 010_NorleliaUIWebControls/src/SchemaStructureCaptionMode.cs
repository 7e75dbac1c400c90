namespace Norlelia.UI.WebControls
{
	#region Class: SchemaStructureCaptionMode

	/// <summary>
	/// Values of <see cref="DesigneModeManagerStructureCaptionMode"/> under the name that the design mode managers
	/// compare the designer settings with.
	/// </summary>
	public static class SchemaStructureCaptionMode
	{
		public const DesigneModeManagerStructureCaptionMode Name = DesigneModeManagerStructureCaptionMode.Name;
	}

	#endregion
}
