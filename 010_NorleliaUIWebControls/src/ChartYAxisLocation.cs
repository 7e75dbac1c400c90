namespace Norlelia.UI.WebControls
{
	#region Enum: ChartYAxisLocation

	/// <summary>
	/// Location of the Y axis of a chart.
	/// </summary>
	public enum ChartYAxisLocation
	{
		Left
	}

	#endregion
}
