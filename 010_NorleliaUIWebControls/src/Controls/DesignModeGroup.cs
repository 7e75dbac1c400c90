namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DesignModeGroup

	/// <summary>
	/// Names of the groups the designer shows the properties of the controls in.
	/// </summary>
	public static class DesignModeGroup
	{
		#region Constants: Public

		public const string Behaviour = "Behaviour";

		public const string Data = "Data";

		#endregion
	}

	#endregion
}
