namespace Norlelia.Common
{
	#region Enum: AggregationTypeStrict

	/// <summary>
	/// Тип агрегирующей функции.
	/// </summary>
	/// <remarks>
	/// The callers name some functions in a short and a long form (Avg/Average, Min/Minimal,
	/// Max/Maximal); both forms are the same values.
	/// </remarks>
	public enum AggregationTypeStrict
	{
		None = 0,
		Count = 1,
		Sum = 2,
		Avg = 3,
		Min = 4,
		Max = 5,
		Average = Avg,
		Minimal = Min,
		Maximal = Max
	}

	#endregion
}
