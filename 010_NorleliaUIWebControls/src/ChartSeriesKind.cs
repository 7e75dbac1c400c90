namespace Norlelia.UI.WebControls
{
	#region Enum: ChartSeriesKind

	/// <summary>
	/// Kind of a chart series.
	/// </summary>
	public enum ChartSeriesKind
	{
		Line
	}

	#endregion
}
