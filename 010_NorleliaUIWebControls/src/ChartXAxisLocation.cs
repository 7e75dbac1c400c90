namespace Norlelia.UI.WebControls
{
	#region Enum: ChartXAxisLocation

	/// <summary>
	/// Location of the X axis of a chart.
	/// </summary>
	public enum ChartXAxisLocation
	{
		Bottom
	}

	#endregion
}
