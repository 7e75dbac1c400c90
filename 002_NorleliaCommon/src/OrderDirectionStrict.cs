namespace Norlelia.Common
{
	#region Enum: OrderDirectionStrict

	/// <summary>
	/// Направление сортировки.
	/// </summary>
	/// <remarks>
	/// The callers name the same directions in a short and a long form (Asc/Ascending,
	/// Desc/Descending, None/NotSpecified); both forms are the same values.
	/// </remarks>
	public enum OrderDirectionStrict
	{
		None = 0,
		Ascending = 1,
		Descending = 2,
		NotSpecified = None,
		Asc = Ascending,
		Desc = Descending
	}

	#endregion
}
