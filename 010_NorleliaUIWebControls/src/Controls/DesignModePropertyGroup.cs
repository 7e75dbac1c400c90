namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DesignModePropertyGroup

	/// <summary>
	/// Names of the groups the designer shows the properties of the controls in.
	/// </summary>
	public static class DesignModePropertyGroup
	{
		#region Constants: Public

		public const string APPEARANCE = "Appearance";

		public const string DATA = "Data";

		public const string LAYOUT = "Layout";

		#endregion
	}

	#endregion
}
