namespace Norlelia.Common
{
	#region Enum: FilterComparisonType

	/// <summary>
	/// Comparison of a filter of a query.
	/// </summary>
	public enum FilterComparisonType
	{
		Between,
		IsNull,
		IsNotNull,
		Equal,
		NotEqual,
		Less,
		LessOrEqual,
		Greater,
		GreaterOrEqual,
		StartWith,
		NotStartWith,
		Contain,
		NotContain,
		EndWith,
		NotEndWith,
		Exists,
		NotExists
	}

	#endregion
}
