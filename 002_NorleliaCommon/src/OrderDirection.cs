namespace Norlelia.Common
{
	#region Enum: OrderDirection

	/// <summary>
	/// Sort order of a query column.
	/// </summary>
	public enum OrderDirection
	{
		None,
		Ascending,
		Descending,
		NotSpecified = None
	}

	#endregion
}
