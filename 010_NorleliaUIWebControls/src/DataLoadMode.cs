namespace Norlelia.UI.WebControls
{
	#region Enum: DataLoadMode

	/// <summary>
	/// Where a list control takes its items from.
	/// </summary>
	public enum DataLoadMode
	{
		Local
	}

	#endregion
}
