namespace Norlelia.UI.WebControls.Controls
{
	#region Enum: DataSourceFilterFunction

	/// <summary>
	/// Function of a function expression of a data source filter.
	/// </summary>
	public enum DataSourceFilterFunction
	{
		None,
		DatePart,
		Upper,
		Cast,
		Coalesce
	}

	#endregion
}
