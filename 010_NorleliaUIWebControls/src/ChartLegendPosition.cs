namespace Norlelia.UI.WebControls
{
	#region Enum: ChartLegendPosition

	/// <summary>
	/// Position of the legend of a chart.
	/// </summary>
	public enum ChartLegendPosition
	{
		Bottom
	}

	#endregion
}
