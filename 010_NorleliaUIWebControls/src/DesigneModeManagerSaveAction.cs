namespace Norlelia.UI.WebControls
{
	#region Enum: DesigneModeManagerSaveAction

	/// <summary>
	/// Default action of the save button of a designer.
	/// </summary>
	public enum DesigneModeManagerSaveAction
	{
		Save
	}

	#endregion
}
