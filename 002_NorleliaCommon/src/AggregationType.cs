namespace Norlelia.Common
{
	#region Enum: AggregationType

	/// <summary>
	/// Aggregation of a query column over the rows.
	/// </summary>
	public enum AggregationType
	{
		None,
		Count,
		Sum,
		Avg,
		Min,
		Max
	}

	#endregion
}
