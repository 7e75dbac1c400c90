namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DesignModeEditorConstants

	/// <summary>
	/// Values the designer's property editors of the controls share.
	/// </summary>
	public static class DesignModeEditorConstants
	{
		#region Constants: Public

		/// <summary>
		/// The text of an empty identifier (the default of the column UId properties).
		/// </summary>
		public const string EmptyGuid = "00000000-0000-0000-0000-000000000000";

		/// <summary>
		/// The values provider that lists the columns of the structure of the control's data source.
		/// </summary>
		public const string DataSourceStructureColumnNamesProviderName = "DataSourceStructureColumnNamesProvider";

		#endregion
	}

	#endregion
}
